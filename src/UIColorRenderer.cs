/*
 * Tints chosen material slots on several renderers, where mesh[i] is paired with material index
 * texNumber[i]. OnColorChange applies the picker's current colour but skips its first call after
 * Start. resetThumb sets the same slots back to white.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIColorRenderer : MonoBehaviour {
	// set the target as mesh renderer to hold
	public List<MeshRenderer> mesh;
	public List<int> texNumber;
	
	private bool firstRun;
	
	public void OnColorChange ()
	{
		if (!firstRun){
			// The loop runs over texNumber.Count, so mesh needs at least that many entries.
			for (int i =0;i<texNumber.Count;i++){
				if (mesh[i]!=null){
					mesh[i].materials[texNumber[i]].color = UIColorPicker.current.value;
				}
			}
		}
		else{
			firstRun = false;
		}
		
	}
	
	public void resetThumb ()
	{
		for (int i =0;i<texNumber.Count;i++){
			if (mesh[i]!=null){
				mesh[i].materials[texNumber[i]].color = Color.white;
			}
		}
	}
	
	// Use this for initialization
	void Start () {
		firstRun = true;
	}
}
