/*
 * Tests a name against three fixed codes; returns the given string only on a match.
 */
using UnityEngine;

public class BrasadexCorner : MonoBehaviour {

	public static bool isCorner(string name)
	{	
		return name == "00004" || name == "00131" || name == "02034";
	}

	public static string isCornerStr(string name, string str)
	{
		return isCorner(name) ? str : string.Empty;
	}
}
