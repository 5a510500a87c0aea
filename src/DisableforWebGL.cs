using UnityEngine;

public class DisableforWebGL : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Any platform other than Android or iOS, including the editor, hides this object at
		// start.
		if (Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer) {
			gameObject.SetActive(false);
		} else {
			gameObject.SetActive(true);
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
