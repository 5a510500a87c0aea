/*
 * Opens or closes every object in AnimObject together by playing its "Open" clip forwards or
 * backwards. Opened holds one flag per object, so it must be at least as long as AnimObject.
 */
using UnityEngine;

public class AnimationGroup : MonoBehaviour {

	public GameObject[]			AnimObject;
	public bool[] 		Opened;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void PlayAnims () {
		Debug.Log("Open Animation");
		for (int i=0;i<AnimObject.Length;i++) {
			PlayAnim(i);
		}
	}
	
	void PlayAnim (int num) {
		// A call that comes while the clip is still running does nothing, so the flag only changes
		// once the last playback has ended.
		if (AnimObject[num].animation.IsPlaying("Open") == false) {
		
			if (Opened[num] == false) {
				AnimObject[num].animation["Open"].speed = 1;
				AnimObject[num].animation["Open"].time = 0;
				AnimObject[num].animation.Play();
				Opened[num] = true;
			} else {
				AnimObject[num].animation["Open"].speed = -1;
				// Closing plays the same clip in reverse from its end. A 2-second clip starts at
				// time 2 with speed -1.
				AnimObject[num].animation["Open"].time = AnimObject[num].animation["Open"].length;
				AnimObject[num].animation.Play();
				Opened[num] = false;
			}
		}
	}
}
