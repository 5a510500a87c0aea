/*
 * Applies a dropped item's texture to parts of a model. OnDrop reads the WrapperDetail on the
 * dropped GameObject and, for object types 3 to 6, sets the named image as the main texture of
 * each matching part's material slot, tiled by the detail's size values. The editor reads the file
 * directly, Android and iOS load it in a coroutine, and other platforms load it from Resources.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class DropObject : MonoBehaviour {
	
	public float uvSize;
	/// <summary>
	/// parts, texNumbers and texTypes are parallel: index i gives a part, its material slot and the
	/// object type it accepts.
	/// </summary>
	public GameObject[] parts;
	public int[] texNumbers;
	public int[] texTypes;
	private string folder = "";
	// Use this for initialization
	void Start () {
	
		folder = Application.persistentDataPath;
	}
	void OnDrop(GameObject go)
    {
    	WrapperDetail detail = go.GetComponent(typeof(WrapperDetail)) as WrapperDetail;
    	
    	if(detail.objectType == "3" || detail.objectType == "4" || detail.objectType == "5" || detail.objectType == "6")
    	{
    		for(int i = 0; i < parts.Length; i++)
    		{
    			// Parts of type 3 also accept types 4 and 6.
    			if(texTypes[i] == int.Parse(detail.objectType) || 
    			(texTypes[i] == 3 && int.Parse(detail.objectType) == 4) ||
    			(texTypes[i] == 3 && int.Parse(detail.objectType) == 6))
    			{
    				string fileName = folder + "/textures/" + detail.objectImage;
    				MeshRenderer mrPart = parts[i].GetComponent(typeof(MeshRenderer)) as MeshRenderer;
			    	// Tiling example: with objectDetail 500, objectOther 1024 and uvSize 1,
			    	// w_ratio is 500, h_ratio is 250 and the scale is (2, 4).
			    	float h_ratio =float.Parse(detail.objectDetail) * (float.Parse(detail.objectOther) / 2048.0f);
	    			float w_ratio =float.Parse(detail.objectDetail);
	    			if(mrPart != null)
	    			{
						if(Application.isEditor)
						{
							byte[] fileData = File.ReadAllBytes(fileName);
							Texture2D tex = new Texture2D(1024, 1024, TextureFormat.RGBA32, false);
							tex.LoadImage(fileData);
							tex.wrapMode = TextureWrapMode.Repeat;
							// The texture name is the image name without its last four characters.
							tex.name = detail.objectImage.Substring(0, detail.objectImage.Length - 4);
							
							mrPart.materials[texNumbers[i]].SetTexture("_MainTex", tex);
							mrPart.materials[texNumbers[i]].SetTextureScale("_MainTex", new Vector2(uvSize * 1000 / w_ratio, uvSize * 1000 / h_ratio));
							
							
						} else if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
							StartCoroutine(changeMR(fileName, mrPart, new Vector2(uvSize * 1000 / w_ratio, uvSize * 1000 / h_ratio), texNumbers[i], detail.objectImage.Substring(0, detail.objectImage.Length - 4)));
						} else {
							// Other platforms load a bundled texture from Resources under that
							// shortened name.
							Texture2D tex = Resources.Load("textures/" + detail.objectImage.Substring(0, detail.objectImage.Length - 4)) as Texture2D;
							tex.wrapMode = TextureWrapMode.Repeat;
							tex.name = detail.objectImage.Substring(0, detail.objectImage.Length - 4);
							
							mrPart.materials[texNumbers[i]].SetTexture("_MainTex", tex);
							mrPart.materials[texNumbers[i]].SetTextureScale("_MainTex", new Vector2(uvSize * 1000 / w_ratio, uvSize * 1000 / h_ratio));
						}		    				
	    			}
    			}
    		}
    	}
    }
    
    public IEnumerator changeMR(string fileName, MeshRenderer mrPart, Vector2 texSize, int texNumber, string textureName)
    {
		WWW www = new WWW("file://" + fileName);
		yield return www;
		
		Texture2D tTex = www.textureNonReadable;
		tTex.wrapMode = TextureWrapMode.Repeat;
		tTex.name = textureName;
		mrPart.materials[texNumber].SetTexture("_MainTex", tTex);
		mrPart.materials[texNumber].SetTextureScale("_MainTex", texSize);
    }
    
    /// <summary>
    /// Same as changeMR, but for a SkinnedMeshRenderer.
    /// </summary>
    public IEnumerator changeSMR(string fileName, SkinnedMeshRenderer smrPart, Vector2 texSize, int texNumber, string textureName)
    {
		WWW www = new WWW("file://" + fileName);
		yield return www;
		
		Texture2D tTex = www.textureNonReadable;
		tTex.wrapMode = TextureWrapMode.Repeat;
		tTex.name = textureName;
		
		smrPart.materials[texNumber].SetTexture("_MainTex", tTex);
		smrPart.materials[texNumber].SetTextureScale("_MainTex", texSize);
    }
}
