using UnityEngine;

public class EnableforWebGL : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Active everywhere except Android and iPhone, where it is hidden at start.
		if(Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer)
		{
			this.gameObject.SetActive(true);
		} else {
			this.gameObject.SetActive(false);
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
