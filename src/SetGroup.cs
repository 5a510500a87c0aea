using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Plain data holder; Start and Update do nothing.
/// </summary>
public class SetGroup : MonoBehaviour {

	public string setMaster;
	public string setMasterName;
	public List<string> setName;
	public List<string> setPrice;
	public List<string> setRecipe;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
