/*
 * Shows or hides the kamera object. disablet records whether it is hidden, so each call to
 * toogleKamera flips it.
 */
using UnityEngine;

public class DisableObject : MonoBehaviour {
	public bool disablet;
	public GameObject kamera;

	public void toogleKamera() {
		if (disablet) {
			enableNow();
		} else {
			disableNow();
		}
	}
	
	public void disableNow() {
		kamera.SetActive(false);
		disablet = true;
	}

	public void enableNow() {
		kamera.SetActive(true);
		disablet = false;
	}
		

	void Update () {
	
	}
}
