using UnityEngine;

public class DialogPanel : MonoBehaviour {

	/// <summary>
	/// Only holds a label reference; this class has no logic.
	/// </summary>
	public UILabel				dialogLabel;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
