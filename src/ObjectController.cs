/*
 * Builds and prices a furniture arrangement. createObject takes a catalogue entry's WrapperDetail
 * and acts on its objectType: it places a single module, lays out a whole set from a digit string,
 * or retextures the wood or fabric parts of the placed modules and of the room. Each placed module
 * is appended to objects along with its name, code, price and type, which getPrice reads from a
 * products file in persistentDataPath. Those five lists therefore stay index-aligned, and
 * updatePrices fills the label rows and the total from them. checkFabrics and checkOrder validate
 * the arrangement before the order panels advance, and change2AR and change2VR move the modules
 * between the two scene parents.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Globalization;

public class ObjectController : MonoBehaviour {
	
	public int maxObject;
	public GameObject objectVRparent;
	public GameObject objectARparent;
	/// <summary>
	/// Corner side picked by sagaKose (1) or solaKose (-1); 0 means none yet, and solsagKontrol
	/// does nothing while it stays 0.
	/// </summary>
	public int sagKose;
	public UITweener pricePanel;
	public UITweener cornerPanel;
	public UITweener mailPanel;
	public GameObject lastObject;
	/// <summary>
	/// objects, prodName, prodCode, prodPrice and prodType are parallel: entry i of each describes
	/// the same placed module, so every add and remove touches all five together.
	/// </summary>
	public List<GameObject> objects;
	public List<string> fabrics;
	public string wood;
	public bool pricesShown;
	
	/// <summary>
	/// Room furniture recoloured by the wood branch of createObject; furnitureTexNumbers[i] is the
	/// material slot used on furnitureObject[i].
	/// </summary>
	public List<GameObject> furnitureObject;
	public List<int> furnitureTexNumbers;
	public float furnitureUV;

	/// <summary>
	/// Room textiles recoloured by the fabric branch; textileTexNumbers[i] is the material slot
	/// used on textileObject[i].
	/// </summary>
	public List<GameObject> textileObject;
	public List<int> textileTexNumbers;
	public float textileUV;
	
	public List<string> prodName;
	public List<string> prodCode;
	public List<string> prodPrice;
	public List<string> prodType;
	
	/// <summary>
	/// Rows filled by updatePrices by module index; the second-to-last priceLabel holds the total.
	/// </summary>
	public List<UILabel> codeLabel;
	public List<UILabel> priceLabel;
	
	public TweenAlpha dialogPanel;
	
	private string folder;
	/// <summary>
	/// Split fields of the current products line, reused by each getPrice call.
	/// </summary>
	private string[] str;
	
	/// <summary>
	/// Name, code, price and type of the last line getPrice matched; createObject copies them into
	/// the parallel lists right after calling getPrice, so a miss leaves the previous module's
	/// values to be copied.
	/// </summary>
	public string _prodName;
	public string _prodCode;
	public string _prodPrice;
	public string _prodType;
	
	/// <summary>
	/// Set mode is on while setCode is not empty; then the total shown is setPrice plus deskPrice,
	/// the price of the last type "1" module added, instead of the sum of the rows.
	/// </summary>
	public float setPrice;
	private float deskPrice;
	public string setCode = string.Empty;

	public string staticUserName = string.Empty;
	/// <summary>
	/// Static, so it is shared by all instances and keeps its value across ResetScene reloads; the
	/// wood branch of createObject flips it on each call.
	/// </summary>
	static bool roomWood = true;

	void Start () {
		// Root of the textures folder and of the products file read by getPrice.
		folder = Application.persistentDataPath;
		pricesShown = false;
	}
	
	/// <summary>
	/// Destroys every placed module and empties the parallel lists and setCode, which ends set
	/// mode; setPrice and deskPrice keep their values but updatePrices reads them only in set mode.
	/// </summary>
	public void clearList() {
		foreach (GameObject go in objects) {
			Destroy(go);
		}
		objects.Clear();
		prodName.Clear();
		prodCode.Clear();
		prodPrice.Clear();
		prodType.Clear();
		setCode = string.Empty;
        Camera.main.fieldOfView = 28f;
	}

	public void openWebSite() {
		Application.OpenURL("http://www.homestore.example");
	}

	public void ResetScene() {
		Application.LoadLevel(Application.loadedLevelName);
	}
	
	public void sagaKose() {
		sagKose = 1;
	}
	
	public void solaKose() {
		sagKose = -1;
	}
	
	/// <summary>
	/// With no corner side chosen (0) the corner panel stays open; otherwise it closes and the mail
	/// panel opens.
	/// </summary>
	public void solsagKontrol() {
		if (sagKose == 0) return;
		cornerPanel.PlayReverse();
		mailPanel.PlayForward();
	}
	
	public void updatePrices() {
		float totalPrice = 0;
		// Walks prodName; codeLabel and priceLabel need at least as many rows, or the indexing
		// throws.
		for (int i = 0;i<prodName.Count; i++) {
			codeLabel[i].text = prodName[i];
			priceLabel[i].text = prodPrice[i] + " TL";
			
			// Sum of row prices: "1.250,50" and "800" give 2050.5.
			totalPrice += parsePrice(prodPrice[i]);
		}
		if(setCode != string.Empty){
			priceLabel[priceLabel.Count-2].text = ((setPrice + deskPrice).ToString() + " TL");
		} else {
			priceLabel[priceLabel.Count-2].text = (totalPrice.ToString() + " TL");
		}
	}
	
	// Prices are written with a thousands dot and a decimal comma, for example "1.250,50".
	float parsePrice(string price) {
		// Dots are removed, then the comma becomes a decimal point, parsed invariantly: "1.250,50"
		// becomes "1250,50", then "1250.50", giving 1250.5. A price with no separators, like
		// "800", parses as it is.
		return float.Parse(price.Replace(".","").Replace(",","."), CultureInfo.InvariantCulture);
	}
	
	/// <summary>
	/// Gathers the texture name on material 0 of every wood and fabric part of every placed module.
	/// createObject names loaded textures after their file minus the extension, so the distinct
	/// names count distinct finishes.
	/// </summary>
	public void checkFabrics() {
		List<string> fabricNames = new List<string>();
		List<string> woodNames = new List<string>();
		for(int i = 0; i < objects.Count; i++) {	
			DragObject drag = (DragObject)objects[i].GetComponent(typeof(DragObject));
			
			for(int j = 0; j < drag.woods.Count; j++) {
				MeshRenderer mr = (MeshRenderer)drag.woods[j].GetComponent(typeof(MeshRenderer));
                SkinnedMeshRenderer sr = (SkinnedMeshRenderer)drag.woods[j].GetComponent(typeof(SkinnedMeshRenderer));
				// A part has either a MeshRenderer or a SkinnedMeshRenderer; the skinned one is
				// read whenever the mesh one is missing.
				if (mr != null) {
					woodNames.Add(mr.materials[0].mainTexture.name);
				} else {
                    woodNames.Add(sr.materials[0].mainTexture.name);
				}
			}
			
			for(int k = 0; k < drag.fabrics.Count; k++) {
				MeshRenderer mr = (MeshRenderer)drag.fabrics[k].GetComponent(typeof(MeshRenderer));
                SkinnedMeshRenderer sr = (SkinnedMeshRenderer)drag.fabrics[k].GetComponent(typeof(SkinnedMeshRenderer));
                if (mr != null) {
                    fabricNames.Add(mr.materials[0].mainTexture.name);
                } else {
                    fabricNames.Add(sr.materials[0].mainTexture.name);
                }
			}
		}
		
		// At most two fabrics and one wood in one order.
		string[] distinctArray = fabricNames.Distinct().ToArray();
		string[] distinctWoodArray = woodNames.Distinct().ToArray();
		// The fabric rule is checked first; if both rules are broken, only the fabric dialog is
		// shown.
		if(distinctArray.Length > 2) {
			DialogPanel dp = (DialogPanel)dialogPanel.GetComponent(typeof(DialogPanel));
			dp.dialogLabel.text = "Brasadex Home ;\naynı siparişte ikiden fazla kumaş çeşidi\nseçmeye müsaade etmez.";
			dialogPanel.PlayForward();
		} else if (distinctWoodArray.Length > 1) {
			DialogPanel dp = (DialogPanel)dialogPanel.GetComponent(typeof(DialogPanel));
			dp.dialogLabel.text = "Brasadex Home ;\naynı siparişte birden fazla ahşap kaplama\nseçmeye müsaade etmez.";
			dialogPanel.PlayForward();
		}
	}
	
	/// <summary>
	/// Does nothing with no ordered products. Otherwise it closes the price panel and opens the
	/// corner panel when BrasadexCorner reports any placed module as a corner, else the mail panel.
	/// </summary>
	public void checkOrder() {
		if (prodCode.Count == 0) return;
		
		bool corner = false;
		for (int i = 0;i < objects.Count; i++) {
			// A placed module is named "Brasadex_" + its five-digit code + "(Clone)".
			if (BrasadexCorner.isCorner(objects[i].name.Substring(9,5))) {
				corner = true;
			}
		}
		
		pricePanel.PlayReverse();
		if (corner) {
			cornerPanel.PlayForward();
		} else {
			mailPanel.PlayForward();
		}
	}

	/// <summary>
	/// Dispatches on wd.objectType: "0"/"1" add one module, "2" lays out a whole set, "5"/"6" apply
	/// a wood finish, "3"/"4" a fabric. An exception is logged and skips updatePrices; the early
	/// returns after dialogs skip both updatePrices and the asset unload at the end.
	/// </summary>
	public void createObject(GameObject go) {
		try { 
			WrapperDetail wd = (WrapperDetail)go.GetComponent(typeof(WrapperDetail));
			if (wd.objectType == "0" || wd.objectType == "1") {
				// In set mode a type "0" module is ignored without a dialog.
				if (setCode != string.Empty && wd.objectType == "0") {
					return;
				}
				
				if (setCode != string.Empty && wd.objectType == "1") {
					for(int i = objects.Count - 1; i >= 0; i--) {
						// Set mode: ordering a type "1" module removes every object whose code (the
						// five characters after "Brasadex_" in its name) is 00008, 02037, 02643
						// or 02644. The loop walks backwards, as it calls RemoveAt.
						if( objects[i].name.Substring(9,5) == "02037" ||
							objects[i].name.Substring(9,5) == "00008" ||
							objects[i].name.Substring(9,5) == "02643" ||
							objects[i].name.Substring(9,5) == "02644" ) 
						{
							Destroy(objects[i]);
							objects.RemoveAt(i);
							prodName.RemoveAt(i);
							prodCode.RemoveAt(i);
							prodPrice.RemoveAt(i);
							prodType.RemoveAt(i);
						}
					}
				}
				
				// The limit is checked after the set-mode removals, so replacing a module of those
				// four codes frees its place first.
				if (objects.Count>=maxObject) {
					DialogPanel dp = (DialogPanel)dialogPanel.GetComponent(typeof(DialogPanel));
					dp.dialogLabel.text = "Brasadex Home; aynı anda 8'den fazla modül eklenmeye,\ntakımlara masa dışında modül eklemeye müsaade etmez.";
					dialogPanel.PlayForward();
					return;
				}
				// objectImage is a file name; its last four characters, the extension such as
				// ".jpg", are cut to get the module code for the prefab path.
				GameObject newGo = Instantiate(Resources.Load("objects/Brasadex_"+wd.objectImage.Substring(0,wd.objectImage.Length-4))) as GameObject;
				newGo.transform.parent = objectVRparent.transform;
				
				objects.Add(newGo);
				
				// getPrice has to run before the four Adds, because it fills the _prod fields they
				// read.
				string price = getPrice(wd.objectImage.Substring(0,wd.objectImage.Length-4));
				
				prodName.Add(_prodName);
				prodCode.Add(_prodCode);
				prodType.Add(_prodType);
				prodPrice.Add(price);
				
				// _prodType is what getPrice just set; for a type "1" module its price becomes
				// deskPrice, which set mode adds to setPrice.
				if (_prodType == "1") {
					deskPrice = parsePrice(price);	
				}
			}
			if (wd.objectType == "2") {
				// A set can only start from an empty scene.
				if (objects.Count != 0) {
					DialogPanel dp = (DialogPanel)dialogPanel.GetComponent(typeof(DialogPanel));
					dp.dialogLabel.text = "Brasadex Home; Ortamda herhangi bir modül veya takım varken, yeni takım eklemez.";
					dialogPanel.PlayForward();
					return;
				}
				// objectDetail is a digit string: the digit at position i is how many copies of
				// getCode(i) to place. For example "20" places two of 00004 and none of 02601.
				for (int i = 0;i<wd.objectDetail.Length;i++) {
					if (wd.objectDetail.Substring(i,1) != "0") {
						for(int j = 0; j < int.Parse(wd.objectDetail.Substring(i,1)); j++) {
							
							Debug.Log("Add Brasadex_" + getCode(i) + " - " + i.ToString() + " - " + wd.objectDetail);
							
							GameObject newGo = Instantiate(Resources.Load("objects/Brasadex_" + getCode(i))) as GameObject;
							newGo.transform.parent = objectVRparent.transform;
							// Copies are placed around the prefab's own position by index j. j=1
							// moves 0.5 back on z. j=2 goes to x-1.78, z-0.5 and j=3 to x-1.78, z,
							// both turned 90 degrees about y. j=4 goes to x-0.88, z+0.5 turned 180
							// degrees, and j=5 to x-0.88, z-0.5 with no extra turn. The first
							// copy, and any j above 5, stay at the prefab position.
							if (j != 0) {
								if (j == 0 || j == 1) {
									newGo.transform.position = new Vector3(newGo.transform.position.x,newGo.transform.position.y,newGo.transform.position.z-0.5f*j);
								}
								if (j == 2 || j == 3) {
									newGo.transform.position = new Vector3(newGo.transform.position.x-1.78f,newGo.transform.position.y,newGo.transform.position.z-0.5f+0.5f*(j-2));
									newGo.transform.rotation = Quaternion.AngleAxis(newGo.transform.rotation.eulerAngles.y+90f,Vector3.up);
								}
								if (j == 4 || j == 5) {
									newGo.transform.position = new Vector3(newGo.transform.position.x-0.88f,newGo.transform.position.y,newGo.transform.position.z+0.5f-1*(j-4));
									newGo.transform.rotation = Quaternion.AngleAxis(newGo.transform.rotation.eulerAngles.y-180f+180*(j-4),Vector3.up);
								}
							}
							objects.Add(newGo);
							

							string price = getPrice(getCode(i));
							
							prodName.Add(_prodName);
							prodCode.Add(_prodCode);
							prodType.Add(_prodType);
							prodPrice.Add(price);
						}
					}
				}
				
				// Setting setCode turns on set mode for later createObject and updatePrices calls.
				setCode = wd.objectImage.Substring(0,wd.objectImage.Length-4);
				// objectGroup holds the fixed set price, written like the module prices.
				setPrice = parsePrice(wd.objectGroup);
			}
			if (wd.objectType == "5" || wd.objectType == "6" ) {
				string fileName = folder+"/textures/"+wd.objectImage;

                // objectDetail "100" with objectOther "1024" gives w_ratio 100 and h_ratio 50, so
                // a part with uvSize 2 gets a texture scale of (20, 40).
                float h_ratio = float.Parse(wd.objectDetail) * (float.Parse(wd.objectOther) / 2048);
                float w_ratio = float.Parse(wd.objectDetail);

				// roomWood alternates. A call with it false sets it back to true and, for type "5"
				// only, recolours the placed modules' wood parts. A call with it true clears it
				// and recolours the room furniture instead.
				if (!roomWood) {
					roomWood = true;
					if (wd.objectType == "6") {
						return;
					}
                    for (int i = 0; i < objects.Count; i++)
                    {
                        // Table colour whitelist: only the tables have colour lists. A table that
                        // is not made in the picked colour shows the colour dialog and stops the
                        // whole recolour.
                        string code = objects[i].name.Substring(9, 5);
                        // For example, code 02644 passes only with a333.jpg, while 02643 with
                        // a333.jpg gets the dialog and stops before any module is retextured.
                        if (code != "00008" && code != "02037" && code != "02643" && code != "02644") continue;
                        if ((
                                code == "00008" ||
                                code == "02037"
                             ) && (
                                wd.objectImage == "a319.jpg" || wd.objectImage == "a333.jpg" ||
                                wd.objectImage == "a410.jpg" || wd.objectImage == "d152.jpg"
                             ) ||
                             (
                                code == "02643" &&
                                (
                                    wd.objectImage == "d152.jpg" || wd.objectImage == "d998.jpg" ||
                                    wd.objectImage == "a999.jpg"
                                )
                             ) ||
                             (
                                code == "02644" &&
                                wd.objectImage == "a333.jpg"
                             )) continue;

                        DialogPanel dp = (DialogPanel)dialogPanel.GetComponent(typeof(DialogPanel));
                        dp.dialogLabel.text = "Brasadex Home; seçtiğiniz masa modelinden\nistediğiniz renkte üretmemektedir.";
                        dialogPanel.PlayForward();
                        return;
                    }
					
					for(int i = 0; i < objects.Count; i++) {	
						DragObject drag = (DragObject)objects[i].GetComponent(typeof(DragObject));
						
						for(int j = 0; j < drag.woods.Count; j++) {
							MeshRenderer mr = (MeshRenderer)drag.woods[j].GetComponent(typeof(MeshRenderer));
                            SkinnedMeshRenderer sr = (SkinnedMeshRenderer)drag.woods[j].GetComponent(typeof(SkinnedMeshRenderer));
							if (mr != null) {
                                // There are three load paths. In the editor the file is read from
                                // persistentDataPath and decoded at once. On iPhone and Android a
                                // coroutine loads it through a file URL and applies it once
                                // loading completes. Elsewhere the same name is loaded from
                                // Resources "textures/" and fileName is not read.
                                if (Application.isEditor) {
                                    byte[] fileData = File.ReadAllBytes(fileName);
                                    // LoadImage replaces this size with the decoded image's own
                                    // size.
                                    Texture2D tex = new Texture2D(512, 512, TextureFormat.ARGB32, false);
                                    tex.LoadImage(fileData);
                                    tex.wrapMode = TextureWrapMode.Repeat;
                                    // Named after the file without its extension; checkFabrics
                                    // compares finishes by this name.
                                    tex.name = wd.objectImage.Substring(0, wd.objectImage.Length - 4);
                                    // drag.woodNumbers[j] selects which material slot of the part
                                    // receives the wood.
                                    mr.materials[drag.woodNumbers[j]].mainTexture = tex;
                                    mr.materials[drag.woodNumbers[j]].mainTextureScale = new Vector2(drag.uvSize[0] * 1000 / w_ratio, drag.uvSize[0] * 1000 / h_ratio);
                                } else if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
									StartCoroutine(changeMR(fileName,mr,new Vector2(drag.uvSize[0] * 1000 / w_ratio, drag.uvSize[0] * 1000 / h_ratio),drag.woodNumbers[j], wd.objectImage.Substring(0, wd.objectImage.Length-4)));
								} else {
                                    Texture2D tex = Resources.Load<Texture2D>("textures/" + wd.objectImage.Substring(0, wd.objectImage.Length - 4));
                                    
									tex.wrapMode = TextureWrapMode.Repeat;
									tex.name = wd.objectImage.Substring(0, wd.objectImage.Length-4);
									mr.materials[drag.woodNumbers[j]].mainTexture = tex;
									mr.materials[drag.woodNumbers[j]].mainTextureScale = new Vector2(drag.uvSize[j] * 1000 / w_ratio, drag.uvSize[j] * 1000 / h_ratio);	
								}
							}
                            // Skinned parts get the same three load paths as mesh parts.
                            if (sr != null)
                            {
                                if (Application.isEditor)
                                {
                                    byte[] fileData = File.ReadAllBytes(fileName);
                                    Texture2D tex = new Texture2D(512, 512, TextureFormat.ARGB32, false);
                                    tex.LoadImage(fileData);
                                    tex.wrapMode = TextureWrapMode.Repeat;
                                    tex.name = wd.objectImage.Substring(0, wd.objectImage.Length - 4);
                                    sr.materials[drag.woodNumbers[j]].mainTexture = tex;
                                    sr.materials[drag.woodNumbers[j]].mainTextureScale = new Vector2(drag.uvSize[0] * 1000 / w_ratio, drag.uvSize[0] * 1000 / h_ratio);
                                }
                                else if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
                                {
                                    StartCoroutine(changeSR(fileName, sr, new Vector2(drag.uvSize[0] * 1000 / w_ratio, drag.uvSize[0] * 1000 / h_ratio), drag.woodNumbers[j], wd.objectImage.Substring(0, wd.objectImage.Length - 4)));
                                }
                                else
                                {
                                    Texture2D tex = Resources.Load<Texture2D>("textures/" + wd.objectImage.Substring(0, wd.objectImage.Length - 4));
                                    tex.wrapMode = TextureWrapMode.Repeat;
                                    tex.name = wd.objectImage.Substring(0, wd.objectImage.Length - 4);
                                    sr.materials[drag.woodNumbers[j]].mainTexture = tex;
                                    sr.materials[drag.woodNumbers[j]].mainTextureScale = new Vector2(drag.uvSize[0] * 1000 / w_ratio, drag.uvSize[0] * 1000 / h_ratio);
                                }
                            }
						}
					}
				}  else {
                    // Room furniture uses a fixed 12000 numerator: with w_ratio 100 and h_ratio 50
                    // the scale is (120, 240).
                    roomWood = false;
					for(int i = 0; i < furnitureObject.Count; i++) {	
						MeshRenderer mr = (MeshRenderer)furnitureObject[i].GetComponent(typeof(MeshRenderer));
						if (mr != null) {
							if (Application.isEditor) {
								byte[] fileData = File.ReadAllBytes(fileName);
								Texture2D tex = new Texture2D(1024, 1024, TextureFormat.ARGB32, false);
								tex.LoadImage(fileData);
								tex.wrapMode = TextureWrapMode.Repeat;
								tex.name = wd.objectImage.Substring(0,wd.objectImage.Length-4);
								mr.materials[furnitureTexNumbers[i]].mainTexture = tex;
								mr.materials[furnitureTexNumbers[i]].mainTextureScale = new Vector2(12000f / w_ratio, 12000f / h_ratio);
							} else if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
								StartCoroutine(changeMR(fileName,mr,new Vector2(12000f / w_ratio, 12000f / h_ratio),furnitureTexNumbers[i], wd.objectImage.Substring(0,wd.objectImage.Length-4)));
							} else {
								Texture2D tex = Resources.Load<Texture2D>("textures/" + wd.objectImage.Substring(0,wd.objectImage.Length-4));
								tex.wrapMode = TextureWrapMode.Repeat;
								tex.name = wd.objectImage.Substring(0,wd.objectImage.Length-4);
								mr.materials[furnitureTexNumbers[i]].mainTexture = tex;
								mr.materials[furnitureTexNumbers[i]].mainTextureScale = new Vector2(12000f / w_ratio, 12000f / h_ratio);	
							}
						}
					}
				}
			}
			// The fabric goes to every fabric part of every placed module, then to the room
			// textiles, through the same three load paths as wood. Module scale comes from
			// drag.uvSize; textiles use a fixed 3000, for example (30, 60) for w_ratio 100 and
			// h_ratio 50.
			if (wd.objectType == "3" || wd.objectType == "4" ) {
				string fileName = folder+"/textures/"+wd.objectImage;
				
                float h_ratio = float.Parse(wd.objectDetail) * (float.Parse(wd.objectOther) / 2048);
                float w_ratio = float.Parse(wd.objectDetail);

				for(int i = 0; i < objects.Count; i++) {	
					DragObject drag = (DragObject)objects[i].GetComponent(typeof(DragObject));
					
					for(int j = 0; j < drag.fabrics.Count; j++) {
						MeshRenderer mr = (MeshRenderer)drag.fabrics[j].GetComponent(typeof(MeshRenderer));
						if (mr != null) {
							if (Application.isEditor) {
								byte[] fileData = File.ReadAllBytes(fileName);
								Texture2D tex = new Texture2D(1024, 1024, TextureFormat.ARGB32, false);
								tex.LoadImage(fileData);
								tex.wrapMode = TextureWrapMode.Repeat;
								tex.name = wd.objectImage.Substring(0, wd.objectImage.Length - 4);
                                mr.materials[drag.fabricNumbers[j]].mainTexture = tex;
								mr.materials[drag.fabricNumbers[j]].mainTextureScale = new Vector2(drag.uvSize[0] * 1000 / w_ratio, drag.uvSize[0] * 1000 / h_ratio);
							} else if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
								StartCoroutine(changeMR(fileName,mr,new Vector2(drag.uvSize[0] * 1000 / w_ratio, drag.uvSize[0] * 1000 / h_ratio),drag.fabricNumbers[j], wd.objectImage.Substring(0, wd.objectImage.Length-4)));
							} else {
                                Texture2D tex = Resources.Load<Texture2D>("textures/" + wd.objectImage.Substring(0, wd.objectImage.Length - 4));
								tex.wrapMode = TextureWrapMode.Repeat;
								tex.name = wd.objectImage.Substring(0, wd.objectImage.Length-4);
                                mr.materials[drag.fabricNumbers[j]].mainTexture = tex;
								mr.materials[drag.fabricNumbers[j]].mainTextureScale = new Vector2(drag.uvSize[j] * 1000 / w_ratio, drag.uvSize[j] * 1000 / h_ratio);	
							}
						}
					}
				}
				
				for(int i = 0; i < textileObject.Count; i++) {	
					MeshRenderer mr = (MeshRenderer)textileObject[i].GetComponent(typeof(MeshRenderer));
					if (mr != null) {
						if (Application.isEditor) {
							byte[] fileData = File.ReadAllBytes(fileName);
							Texture2D tex = new Texture2D(1024, 1024, TextureFormat.ARGB32, false);
							tex.LoadImage(fileData);
							tex.wrapMode = TextureWrapMode.Repeat;
							tex.name = wd.objectImage.Substring(0,wd.objectImage.Length-4);
							mr.materials[textileTexNumbers[i]].mainTexture = tex;
							mr.materials[textileTexNumbers[i]].mainTextureScale = new Vector2(3000f / w_ratio, 3000f / h_ratio);
						} else if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
							StartCoroutine(changeMR(fileName,mr,new Vector2(3000f / w_ratio, 3000f / h_ratio),textileTexNumbers[i], wd.objectImage.Substring(0,wd.objectImage.Length-4)));
						} else {
							Texture2D tex = Resources.Load<Texture2D>("textures/" + wd.objectImage.Substring(0,wd.objectImage.Length-4));
							tex.wrapMode = TextureWrapMode.Repeat;
							tex.name = wd.objectImage.Substring(0,wd.objectImage.Length-4);
							mr.materials[textileTexNumbers[i]].mainTexture = tex;
							mr.materials[textileTexNumbers[i]].mainTextureScale = new Vector2(3000f / w_ratio, 3000f / h_ratio);	
						}
					}
				}
			}
			// Reached only when no branch returned early.
			updatePrices();	
		}
		catch (System.Exception e) {
			Debug.LogException(e);
		}

		// Frees textures and other assets left unreferenced after materials were swapped.
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// Only reparents; renderer and collider state stays as it is.
	/// </summary>
	public void change2AR() {
		for(int i = 0; i < objects.Count; i++) {
			objects[i].transform.parent = objectARparent.transform;
		}	
	}
	
	/// <summary>
	/// Moves modules back under the VR parent and turns on every renderer listed in each module's
	/// meshes and every collider in its colliders.
	/// </summary>
	public void change2VR() {
		for(int i = 0; i < objects.Count; i++) {
			objects[i].transform.parent = objectVRparent.transform;
			
			DragObject d = (DragObject)objects[i].GetComponent(typeof(DragObject));
			for(int j = 0; j < d.meshes.Count; j++) {
				MeshRenderer mr = (MeshRenderer)d.meshes[j].GetComponent(typeof(MeshRenderer));
                SkinnedMeshRenderer sr = (SkinnedMeshRenderer)d.meshes[j].GetComponent(typeof(SkinnedMeshRenderer));
				// When a mesh has no MeshRenderer, its SkinnedMeshRenderer is enabled instead.
				if (mr != null) {
					mr.enabled = true;
				} else {
                    sr.enabled = true;
				}
			}	
			
			for(int j = 0; j < d.colliders.Count; j++) {
				d.colliders[j].enabled = true;
			}
		}	
	}
	
	/// <summary>
	/// Maps a position in a set's objectDetail string to a five-digit module code; positions
	/// outside 0 to 25 give an empty string.
	/// </summary>
	public string getCode(int i) {
		string s = string.Empty;
		
		if (i == 0) s = "00004";
		if (i == 1) s = "02601";
		if (i == 2) s = "00005";
		if (i == 3) s = "00131";
		if (i == 4) s = "02614";
		if (i == 5) s = "00132";
		if (i == 6) s = "02034";
		if (i == 7) s = "02564";
		if (i == 8) s = "02035";
		if (i == 9) s = "00006";
		if (i == 10) s = "02036";
		if (i == 11) s = "00110";
		if (i == 12) s = "00209";
		if (i == 13) s = "00213";
		if (i == 14) s = "00007";
		if (i == 15) s = "02644";
		if (i == 16) s = "02643";
		if (i == 17) s = "00008";
		if (i == 18) s = "02037";
		if (i == 19) s = "02651";
		if (i == 20) s = "02652";
		if (i == 21) s = "02656";
		if (i == 22) s = "02653";
		if (i == 23) s = "02654";
		if (i == 24) s = "02655";
		if (i == 25) s = "02657";
		
		return s;
	}
	
	/// <summary>
	/// Scans the whole products file and returns the price of the last line whose file name, minus
	/// its four-character extension, equals code. It returns "0" if the file is missing, its first
	/// line is not the expected header, or nothing matches.
	/// </summary>
	public string getPrice(string code) {
		string	price = "0";
		
		FileInfo f = new FileInfo(folder+"/products.cfg");
		if(!f.Exists) return price;
        StreamReader r = File.OpenText(folder + "/products.cfg");
        
        string header = r.ReadLine();
        if (header != "EVBENOR")
        {
            r.Close();
            return price;
        }
		string InfoLine;
		do {
			InfoLine = r.ReadLine();
			if (InfoLine != null && InfoLine != string.Empty) {
                // Fields are name;type;file name;price, so "Sofa;0;00004.jpg;1.250,50" matches
                // code 00004 with price "1.250,50". Only types 0, 1, 3, 4 and 5 are matched, and a
                // match also fills the _prod fields.
                str = InfoLine.Split(';');
				if (str[1] == "0" || str[1] == "1" || str[1] == "3" || str[1] == "4" || str[1] == "5") {
                    if (str[2].Substring(0, str[2].Length - 4) == code)
					{
						price = str[3];
						_prodName = str[0]; _prodCode = str[2];
						_prodPrice = str[3]; _prodType = str[1];
					}
				}
			}
		} while(InfoLine != null);
		r.Close();	
		
		return price;
	}
	
	/// <summary>
	/// Coroutine for iPhone and Android: it waits until the file URL has loaded, then sets the
	/// texture, its name and its tiling on the material slot. These changes land after createObject
	/// has already returned and updated prices.
	/// </summary>
	public IEnumerator changeMR(string fileName, MeshRenderer mrPart , Vector2 texSize, int texNumber, string textureName) {
		WWW www = new WWW("file://" + fileName);
		yield return www;
		Texture2D tTex = www.textureNonReadable;
		tTex.wrapMode = TextureWrapMode.Repeat;
		tTex.name = textureName;
		mrPart.materials[texNumber].mainTexture = tTex;
		mrPart.materials[texNumber].mainTextureScale = texSize;
		
		// Runs once per coroutine, after each texture swap.
		Resources.UnloadUnusedAssets();
	}
    /// <summary>
    /// Same steps as changeMR, for a SkinnedMeshRenderer.
    /// </summary>
    public IEnumerator changeSR(string fileName, SkinnedMeshRenderer srPart, Vector2 texSize, int texNumber, string textureName)
    {
        WWW www = new WWW("file://" + fileName);
        yield return www;
        Texture2D tTex = www.textureNonReadable;
        tTex.wrapMode = TextureWrapMode.Repeat;
        tTex.name = textureName;
        srPart.materials[texNumber].mainTexture = tTex;
        srPart.materials[texNumber].mainTextureScale = texSize;

        Resources.UnloadUnusedAssets();
    }
}
