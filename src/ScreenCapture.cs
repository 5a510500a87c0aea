/*
 * Turns the current design into an order and uploads it. sendOrder checks that a name and e-mail
 * were entered, then builds a readable order text and a semicolon-separated CSV from the
 * masterController lists and each product's renderer textures. It grabs a JPEG of the scene and
 * starts UploadFileCo, which posts all three in one form and reports the outcome on statusLabel.
 * getProdName and getUserName reread local config files in persistentDataPath on every call.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Text;
using System;

public enum IMGFormat
{
	Tga,
	Jpg
}

public class ScreenCapture : MonoBehaviour {

	public UserInfo userInform;
	public string userName;
	public string serverName;
	public string saveName;
	public ObjectController masterController;
	public UIInput nameInput;
	public UIInput mailInput;
	public UIInput phoneInput;
	public UIInput cityInput;
	public UIInput noteInput;
	public UILabel statusLabel;
	public UITweener waitPanel;
	public UITweener buttonPanel;
	public Camera mainCamera;

	string orderStr;
	string orderCSV;
	byte[] orderImg;

	/// <summary>
	/// Shared by all instances and reset in Start; sendOrder increments it so two orders in the
	/// same second still get distinct file names.
	/// </summary>
	public static int shotNumber = 0;

	// Use this for initialization
	void Start () {
		ScreenshotManager.ScreenshotFinishedSaving += ScreenshotSaved;
		ScreenshotManager.ImageFinishedSaving += ImageAssetSaved;
		shotNumber = 0;
	}

	public void sendOrder() {
		// With either field empty, the wait panel is played in reverse and nothing is built or
		// sent.
		if (nameInput.value == string.Empty || mailInput.value == string.Empty)
		{
			waitPanel.PlayReverse();
			return;
		}
		statusLabel.text = "Tasarım hazırlanıyor";
		waitPanel.PlayForward();

		string currentTime = DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss");
		shotNumber++;
		
		// Joins saveName, the timestamp and the shot counter with underscores; localPath then
		// serves as the base name of the uploaded parts.
		string fileName = saveName + "_" + currentTime + "_" + shotNumber.ToString();
		string localPath = Application.persistentDataPath + "/" + fileName;
		
		Debug.Log("Save screenshot " + localPath + ".jpg");

		orderStr = "Sipariş Talebi";
		// Header of 15 columns; each product row below appends exactly 15 fields in the same
		// order.
		orderCSV = "bayi kodu;tarih;set stok kodu;set kodu;miktar;müşteri adı;açıklama;termin;siparişi veren;ahsap renk;modül kodu;modul yönü;modül miktarı;spekt;kumaş kodu";

		orderStr += "\r\nMüşteri : " + nameInput.value;
		orderStr += "\r\ne-posta : " + mailInput.value;
		orderStr += "\r\nTelefon : " + phoneInput.value;
		orderStr += "\r\nŞehir   : " + cityInput.value;
		orderStr += "\r\nNot     : " + noteInput.value;
		orderStr += "\r\n\r\nÜrün Listesi";

		// sagSol is empty when sagKose is 0, "SAG" when it is 1 and "SOL" for any other value; it
		// feeds the text summary and the CSV corner column.
		string sagSol = string.Empty;
		if (masterController.sagKose!= 0)
		{
			orderStr += "\r\nKöşe Yönü              : ";
			if (masterController.sagKose == 1)
				sagSol = "SAG";
			else
				sagSol = "SOL";

		}

		string mUserName = getUserName ();
		// prodName, prodCode and objects are read with the same index, so they must stay aligned,
		// and each object needs a DragObject.
		for (int i=0; i<masterController.prodName.Count; i++) {
			DragObject nObject = masterController.objects[i].GetComponent(typeof(DragObject)) as DragObject;
			string kumasIC = "-";
			string kumasDis = "-";
			string ahsapStr = "-";
			string kumasSpezStr = "-";
			string kumasCodeStr = "-";
			// Each wood overwrites ahsapStr, so the last entry in woods wins; its first material's
			// texture name is taken and suffixed with the matching product name.
			for (int q=0; q<nObject.woods.Count; q++) {
				MeshRenderer mRenderer = nObject.woods[q].GetComponent(typeof(MeshRenderer)) as MeshRenderer;
				SkinnedMeshRenderer mSkinRenderer = nObject.woods[q].GetComponent(typeof(SkinnedMeshRenderer)) as SkinnedMeshRenderer;
				if (mRenderer != null)
					ahsapStr = mRenderer.materials[0].mainTexture.name;
				else
					ahsapStr = mSkinRenderer.materials[0].mainTexture.name;

				ahsapStr = ahsapStr + "-" + getProdName(ahsapStr);
			}

			// The first fabric fills kumasIC and kumasCodeStr, later fabrics fill kumasSpezStr and
			// kumasDis with the last one winning; fabricNumbers[q] picks the material slot to
			// read.
			for (int q=0; q<nObject.fabrics.Count; q++)
			{
				MeshRenderer mRenderer = nObject.fabrics[q].GetComponent(typeof(MeshRenderer)) as MeshRenderer;
				SkinnedMeshRenderer mSkinRenderer = nObject.fabrics[q].GetComponent(typeof(SkinnedMeshRenderer)) as SkinnedMeshRenderer;
				if (mRenderer != null)
				{
					if (q==0)
						kumasIC = mRenderer.materials[nObject.fabricNumbers[q]].mainTexture.name;
					else
						kumasSpezStr = mRenderer.materials[nObject.fabricNumbers[q]].mainTexture.name;
				}
				else
				{
					if (q==0)
						kumasIC = mSkinRenderer.materials[nObject.fabricNumbers[q]].mainTexture.name;
					else
						kumasSpezStr = mSkinRenderer.materials[nObject.fabricNumbers[q]].mainTexture.name;
				}

				if (q == 0)
				{
					// Raw texture names go into kumasCodeStr and kumasDis before the name suffix
					// is added, so the CSV gets bare codes and the text gets code plus name.
					kumasCodeStr = kumasIC;
					kumasIC = kumasIC + "-" + getProdName(kumasIC);
				}
				else
				{
					kumasDis = kumasSpezStr;
					kumasSpezStr = kumasSpezStr + "-" + getProdName(kumasSpezStr);
				}
			}
			// Substring(0, 5) needs every prodCode to have at least five characters; shorter codes
			// throw ArgumentOutOfRangeException.
			orderStr = orderStr + "\r\n" + masterController.prodCode[i].Substring(0, 5) + " - " + masterController.prodName[i] + " (Kumas: " + kumasIC + ", " + kumasSpezStr + ", Ahşap: " + ahsapStr + ")";
			orderCSV = orderCSV + "\r\n" + mUserName + ";" + currentTime + ";" + masterController.setCode + ";" + masterController.setCode + ";" + "1;" + nameInput.value + ";" + noteInput.value + ";;;" + ahsapStr + ";" + masterController.prodCode[i].Substring(0, 5) + ";" + BrasadexCorner.isCornerStr(masterController.prodCode[i].Substring(0, 5), sagSol) + ";" + "1;" + kumasDis + ";" + kumasCodeStr;
		}

		// Reads the second-to-last price label, so priceLabel must hold at least two entries.
		orderStr += "\r\n\r\nToplam Fiyat           : " + masterController.priceLabel[masterController.priceLabel.Count - 2].text;

		if (masterController.setCode != string.Empty)
		{
			orderStr += "\r\n\r\nTakım Kodu             : " + masterController.setCode;
		}

		if (masterController.sagKose!= 0)
		{	
			orderStr += "\r\nKöşe Yönü              : " + sagSol;
		}

		MegaGrab grab = gameObject.GetComponent(typeof(MegaGrab)) as MegaGrab;
		grab.StartGrab(string.Empty);
		orderImg = grab.imageJpgBytes;

		statusLabel.text = "Siparis gönderiliyor";
		StartCoroutine(UploadFileCo (localPath, serverName));
	}

	/// <summary>
	/// Posts the image, order text and CSV as three file parts of one form, each named after the
	/// local path with its own extension; buttonPanel plays forward after success or failure alike.
	/// </summary>
	IEnumerator UploadFileCo(string localFileName, string uploadURL )
	{
		WWWForm postForm = new WWWForm();
		postForm.AddBinaryData("theFile", orderImg, localFileName + ".jpg", "image/jpeg");
		postForm.AddBinaryData("theOrder", Encoding.UTF8.GetBytes(orderStr), localFileName + ".txt", "text/plain");
		postForm.AddBinaryData("theExcel", Encoding.UTF8.GetBytes(orderCSV), localFileName + ".csv", "text/plain");

		WWW upload = new WWW( uploadURL, postForm);        
		yield return upload;
		if (upload.error == null) {
			statusLabel.text = "Siparis talebiniz gönderilmiştir";
		} 
		else {
			statusLabel.text = "Bağlantı hatası.\nLütfen daha sonra tekrar deneyiniz.";
		} 
		buttonPanel.PlayForward();
	}

	public void StartCapture()
	{
		StartCoroutine(ScreenshotManager.Save("Brasadex", "Brasadex", false));
	}
	
	void ScreenshotSaved(string path)
	{
	}

	void ImageAssetSaved(string path)
	{
	}

	/// <summary>
	/// Renders srcCamera once into a RenderTexture and copies it into an RGB24 texture;
	/// RenderTexture.active must be set before ReadPixels, and both targets are reset afterwards so
	/// the camera draws to the screen again.
	/// </summary>
	static Texture2D ScreenShoot(Camera srcCamera, int width, int height)
	{
		RenderTexture renderTex = new RenderTexture(width, height, 0);
		Texture2D resultPhoto = new Texture2D(width, height, TextureFormat.RGB24, false);
		
		srcCamera.targetTexture = renderTex;
		srcCamera.Render();
		
		RenderTexture.active = renderTex;
		resultPhoto.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		resultPhoto.Apply();
		
		srcCamera.targetTexture = null;
		RenderTexture.active = null;
		srcCamera.ResetAspect();
		return resultPhoto;
	}
	public IEnumerator CaptureWait(float delay)
	{
		// Uses unscaled real time, so Time.timeScale does not affect the wait; a delay of zero or
		// less ends without yielding.
		float pauseTarget = Time.realtimeSinceStartup + delay;
		while (Time.realtimeSinceStartup < pauseTarget)
		{
			yield return null;
		}
	}

	public string getUserName()
	{
		string uName = "Application";
		// Uses the same backslash-joined path that UserInfo.sendUser writes; without the file the
		// name stays "Application", and an empty file yields null.
		FileInfo file = new FileInfo(Application.persistentDataPath + "\\user.cfg");
		if (file.Exists)
		{
			StreamReader r = File.OpenText(Application.persistentDataPath + "\\user.cfg");
			uName = r.ReadLine ();
			r.Close();
			Debug.Log(uName);
		}

		return uName;
	}

	string[] str;
	public string getProdName(string prodCodeStr)
	{
		string prodName = string.Empty;
		// Returns empty when the file is missing or its first line is not the expected header.
		FileInfo file = new FileInfo(Application.persistentDataPath + "/products.cfg");
		if (file.Exists)
		{
			StreamReader r = File.OpenText(Application.persistentDataPath + "/products.cfg");
			string header = r.ReadLine();
			if (header == "EVBENOR")
			{
				string inputString;
				string[] stringSeparators = new string[] {";"};
				do {
					inputString = r.ReadLine();
					if (inputString != null && inputString != string.Empty) {
						str = inputString.Split(stringSeparators, StringSplitOptions.None);
						// Only rows of type 0, 1, 3, 4 or 5 are checked; field 2 minus its last
						// four characters must equal the code, e.g. "W12.png" matches "W12". The
						// loop does not stop at a match, so the last matching row's name is
						// returned.
						if (str[1] == "0" || str[1] == "1" || str[1] == "3" || str[1] == "4" || str[1] == "5")
						{
							if (str[2].Substring(0, str[2].Length - 4) == prodCodeStr)
							{
								prodName = str[0];
							}
						}
					}
				} while (inputString != null);
			}
			r.Close();
		}
		return prodName;
	}
}
