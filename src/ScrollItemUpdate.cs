/*
 * Fills the cells of a wrap-around list with products of one type. Awake loads the rows of
 * products.cfg whose type field equals wrapperType into five parallel lists, then registers
 * SetItemData, which maps each placed cell's index onto those lists and loads its icon and
 * details.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class ScrollItemUpdate : MonoBehaviour {

	public int wrapperType;
	public string wrapperGroup;
	public List<string> items;
	public List<string> itemImage;
	public List<string> itemGroup;
	public List<string> itemOther;
	public List<string> itemDetail;

	string folder;
	// Use this for initialization
	void Start () {
	
	}

	void Awake()
	{
		// folder must be set before loadTextureList reads from it.
		folder = Application.persistentDataPath;
		loadTextureList();
		GetComponent<UIWrapContent>().onInitializeItem = SetItemData;
	}

	void SetItemData(GameObject go, int wrapIndex, int realIndex)
	{
		//apply Data
		UITexture icon = go.GetComponent(typeof(UITexture)) as UITexture;
		WrapperDetail detail = go.GetComponent(typeof(WrapperDetail)) as WrapperDetail;
		UIDragDropItem dragItem = go.GetComponent(typeof(UIDragDropItem)) as UIDragDropItem;
		
		// Dragging is off for wrapper types 0, 1, 2 and 5 and on for all others.
		if (wrapperType == 0 || wrapperType == 1 || wrapperType == 2 || wrapperType == 5)
		{
			dragItem.enabled = false;
		}
		else 
		{
			dragItem.enabled = true;
		}

		// Wraps any index into range, negatives included: realIndex -7 with 5 items gives 7 % 5 =
		// 2. With an empty list the cell is left unchanged.
		int realIdx = items.Count != 0 ? Mathf.Abs (realIndex) % items.Count : 0;
		//Loading Modules
		if (items.Count != 0) { 
			string fileName = folder + "/icons/" + itemImage[realIdx];

			FileInfo file = new FileInfo(fileName);
			// Icon and details are updated only when the icon file exists under
			// persistentDataPath/icons, even in the branch that loads from Resources.
			if (file.Exists)
			{
				float uvWidth = 1.0f;

				if (Application.isEditor)
				{
					byte[] fileData = File.ReadAllBytes(fileName);
					// LoadImage replaces the 256x256 placeholder size with the image's own size.
					Texture2D tex2D = new Texture2D(256, 256, TextureFormat.RGBA32, false);         // Create Texture in RGBA32 format
					tex2D.LoadImage(fileData);           // Load texture from file
					icon.mainTexture = tex2D;
					icon.uvRect = new Rect(0, 0, uvWidth, 1);
				}
				else if ((Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer))
				{
					StartCoroutine(LoadImages(fileName, icon, uvWidth));
				}
				else
				{
					// Drops the last four characters of the image name, e.g. "a12.png" becomes
					// "a12", since Resources.Load takes paths without extensions.
					Texture2D tex2D = Resources.Load<Texture2D>("icons/" + itemImage[realIdx].Substring (0, itemImage[realIdx].Length - 4)); 
					icon.mainTexture = tex2D;
					icon.uvRect = new Rect(0, 0, uvWidth, 1);
				}

				//update Object Details
				detail.objectName = items[realIdx];
				detail.objectType = wrapperType.ToString();
				detail.objectImage = itemImage[realIdx];
				detail.objectGroup = itemGroup[realIdx];

				detail.objectOther = itemOther[realIdx];
				detail.objectDetail = itemDetail[realIdx];
				detail.changeLabel(items[realIdx]);
			}
		}
	}

	public IEnumerator LoadImages(string fileName, UITexture icon, float uvWidth){
		WWW loader = new WWW("file://" + fileName);
		yield return loader;
		icon.mainTexture = loader.textureNonReadable;
		icon.uvRect = new Rect(0, 0, uvWidth, 1);
	}

	public void loadTextureList() {
		// Android, iOS and the Windows editor read the copy in persistentDataPath; other platforms
		// read the products TextAsset and skip the header line by exact match.
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer
		    || Application.platform == RuntimePlatform.WindowsEditor)
		{
			FileInfo fr = new FileInfo(folder + "/products.cfg");
			if (fr.Exists)
			{
				StreamReader r = File.OpenText(folder + "/products.cfg");
				string header = r.ReadLine();
				if (header == "EVBENOR")
				{
					string inputString;
					string[] stringSeparators = new string[] {";"};
					do {
						inputString = r.ReadLine();
						if (inputString != null && inputString != string.Empty) {
							str = inputString.Split(stringSeparators, StringSplitOptions.None);
							// Each row needs at least six fields and an integer type field;
							// matches are appended without clearing, so another call adds them
							// again.
							if (wrapperType == int.Parse(str[1]))
							{
								items.Add(str[0]);
								itemImage.Add(str[2]);
								itemGroup.Add(str[3]);
								itemOther.Add(str[4]);
								itemDetail.Add(str[5]);
							}
						}
					} while (inputString != null);
				}
				r.Close();
			}
		}
		else
		{
			TextAsset prodListCfg = Resources.Load("products") as TextAsset;
			string[] linelist = prodListCfg.text.Split (new char[] {"\n"[0] }); 
			string[] stringSeparators = new string[] {";"};
			foreach (var item in linelist) {
				if ((item != null) && (item != "EVBENOR") && (item.Trim () != string.Empty)) {
					str = item.Split(stringSeparators, StringSplitOptions.None);
					if (wrapperType == int.Parse(str[1]))
					{
						items.Add(str[0]);
						itemImage.Add(str[2]);
						itemGroup.Add(str[3]);
						itemOther.Add(str[4]);
						itemDetail.Add(str[5]);
					}
				}
			}
		}
	}

	string[] str;
}
