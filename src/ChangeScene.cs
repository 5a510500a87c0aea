/*
 * Loads scenes in the background and shows a loading panel whose sprite steps through numbered
 * frames as the load goes on. On the splash scene the panel stays hidden and a 3-second timer runs
 * first. After the timer has run out and trackingSampleDone has set splashScene, Update starts one
 * load of "Katalog". The public go methods start the same coroutine for other scenes.
 */
using UnityEngine;
using System.Collections;

public class ChangeScene : MonoBehaviour {

	public GameObject loadingPanel;
	public GameObject loadingSprite;
    public bool splashScene=false;
	private float	timerValue=0;
	private int		loadProgress=0;
	private bool	loadInProgress=false;
	private bool	showProgress=true;
	
	// Use this for initialization
	void Start () {
		if (loadingPanel != null ) {
			loadingPanel.SetActive(false);
		}
		if (Application.loadedLevelName == "SplashScene") {
			showProgress = false;
			timerValue = 3.0f;				// 3 Seconds display Splash Screen.
			Debug.Log("Set Timer");
		} else {
			showProgress = true;
		}
	}

    public void trackingSampleDone()
    {
        splashScene = true;
    }
	
	// Update is called once per frame
	void Update () {
		// The splash check sits in the else branch, so it is only reached once timerValue is zero
		// or below.
		if (timerValue>0) {
			timerValue -= Time.deltaTime;
			Debug.Log("Timer " + timerValue.ToString());
		}
        else if (splashScene == true && loadProgress==0 && !loadInProgress)
        {
			loadInProgress = true;
            Debug.Log(" **** Load Katalog " + Application.loadedLevelName);
            StartCoroutine(DisplayLoading("Katalog"));
		}
	}

	public void goMainMenu() {
		StartCoroutine(DisplayLoading("MainMenu"));
	}
	
	
	public void goInteractive() {
		StartCoroutine(DisplayLoading("Interactive"));
	}
	
	public void goCatalog() {
		Debug.Log("goCatalog");
		StartCoroutine(DisplayLoading("Catalog"));
	}

	IEnumerator DisplayLoading(string level)
	{
		// On the splash scene loadingPanel is never shown here, so it may be left unassigned
		// there.
		if (showProgress == true) {
			loadingPanel.SetActive(true);
		}
		
			Debug.Log("Display Loading");
			loadInProgress = true;		
			AsyncOperation async = Application.LoadLevelAsync(level);
		        while(!async.isDone)
		        {
		            // Progress from 0 to 1 is scaled by 10 and truncated. For example, 0.45 gives
		            // 4, which selects sprite "Loading_04".
		            loadProgress = (int)(async.progress * 10);	
					if (showProgress == true) {
		            	UISprite spr = (UISprite)loadingSprite.GetComponent(typeof(UISprite));
		            	spr.spriteName = "Loading_0"+loadProgress.ToString();
					}
		            // Yielding null resumes the loop next frame, so the sprite is refreshed once
		            // per frame until the load finishes.
		            yield return null;
		        }
	}
}
