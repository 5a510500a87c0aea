/*
 * Handles user sign-in. debugClick builds a digit sequence from clicked object names and reveals
 * userPanel when it matches a fixed code. sendUser stores the entered name in the static userName
 * and in user.cfg, which ScreenCapture.getUserName reads back, then loads the "Katalog" scene from
 * the login scene.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class UserInfo : MonoBehaviour {
	public static string userName;
	public GameObject userPanel;
	public UIInput userLabel;
	public UIInput userPass;
	int pressCount = 0;
	string passStr;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void debugClick( GameObject number) {
		// Only the first character of each name counts; a name starting with "1" clears the
		// sequence.
		passStr = passStr + number.name.Substring(0, 1);
		Debug.Log ("Debug Clicked " + number.name + " - " + passStr);
		if (number.name.Substring(0, 1) == "1") passStr = string.Empty;
		if (passStr == "2354")
		{
			if (userPanel!= null)
			{
				TweenAlpha panelTween = userPanel.GetComponent(typeof(TweenAlpha)) as TweenAlpha;
				if (panelTween != null)
				{
					panelTween.PlayForward();
				}
			}
		}
	}

	public void sendUser() {
		// Proceeds only when both inputs hold the same text; the file is written only in the
		// editor and on Android and iOS.
		if (userLabel.value == userPass.value)
		{
			userName = userLabel.value;
			Debug.Log ("User Logon");

			if (Application.isEditor)
			{
				FileInfo file = new FileInfo(Application.persistentDataPath + "\\user.cfg");
				StreamWriter sw;
				if (!file.Exists)
				{
					sw = file.CreateText();
				} 
				else 
				{
					file.Delete();
					sw = file.CreateText();
				}
				sw.WriteLine(userLabel.value);
				sw.Close();
			} 
			else if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
			{
				FileInfo file = new FileInfo(Application.persistentDataPath + "\\user.cfg");
				StreamWriter sw;
				if (!file.Exists)
				{
					sw = file.CreateText();
				} 
				else 
				{
					file.Delete();
					sw = file.CreateText();
				}
				sw.WriteLine(userLabel.value);
				sw.Close();
			} 
			if (Application.loadedLevelName == "LoginScene")
			{
				StartCoroutine(DisplayLoading("Katalog"));
			}
		}
	}

	IEnumerator DisplayLoading(string level) { 
		AsyncOperation async = Application.LoadLevelAsync(level);
		
		while (!async.isDone){
			yield return null;
		}
	}
}
