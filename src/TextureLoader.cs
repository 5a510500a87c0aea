/*
 * Handles first-run setup and content download. Start prepares folders under persistentDataPath
 * and uses two static flags, which survive scene reloads, to show the download panel on the first
 * load and the help panel once afterwards. startDownload runs LoadProducts, which refreshes
 * products.cfg, fetches and extracts each listed archive that is missing or has a different size,
 * then reloads the scene.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class TextureLoader : MonoBehaviour {

	public string[] servers;
	public static bool runnedBefore = false;
	public static bool resetBefore = false;

	public TweenAlpha downloadPanel;
	public TweenAlpha helpPanel;
	public UILabel progressLabel;

	private bool downloading;

	public List<string> modules;
	public List<string> modulImage;
	public List<string> sets;
	public List<string> setImage;
	public List<string> fabrics;
	public List<string> fabricImage;
	public List<string> fabricGroup;
	public List<string> woods;
	public List<string> woodImage;
	public List<string> woodGroup;

	string folder;
	// Use this for initialization
	void Start () {
		folder = Application.persistentDataPath;
		// Any IO exception from the folder setup is swallowed so the panels are still shown.
		try
		{
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			if (!System.IO.Directory.Exists (folder + "/icons"))
			{
				System.IO.Directory.CreateDirectory (folder + "/icons");
			}

			if (!System.IO.Directory.Exists (folder + "/textures"))
			{
				System.IO.Directory.CreateDirectory (folder + "/textures");
			}

			if (System.IO.File.Exists (folder + "/unity.txt"))
			{
				System.IO.File.Delete (folder + "/unity.txt");
			}
		}
		catch
		{
		}

		if (runnedBefore == false)
		{
			downloadPanel.PlayForward();
		} 
		else 
		{
			if (resetBefore == false)
			{
				resetBefore = true;
				helpPanel.PlayForward();
			}
		}

		runnedBefore = true;
		downloading = false;
	}

	public void ResetScene()
	{
		Application.LoadLevel(Application.loadedLevelName);
	}

	public IEnumerator LoadProducts(string server)
	{
		// Calls made while a download runs are ignored; the flag is cleared on a connection error
		// and after the scene reload is requested.
		if ( downloading == false )
		{
			downloading = true;
			progressLabel.text = "...";
			FileInfo fw = new FileInfo(folder + "/products.cfg");
			WWW loader = new WWW ( server + "/products.cfg" );
			
			yield return loader;
			
			if ( loader.error != null )
			{
				progressLabel.text = "Internet bağlantı hatası!\nLütfen tekrar deneyiniz.";
				downloading = false;
			} 
			else 
			{
				string header = loader.text;
				// The local products.cfg is replaced only when the response starts with the
				// expected header; otherwise the existing local copy is read below.
				if (header.Length >= 7)
				{
					header = header.Substring(0, 7);
					if (header == "EVBENOR") 
					{
						StreamWriter w;
						if (!fw.Exists)
						{
							w = fw.CreateText();
						}
						else
						{
							fw.Delete();
							w = fw.CreateText();
						}
						w.WriteLine (loader.text);
						w.Close();
					}
				}
				StreamReader r = File.OpenText(folder + "/products.cfg");
				header = r.ReadLine();
				if (header == "EVBENOR")
				{
					
					string inputString;
					string[] stringSeparators = new string[] {";"};
					int fileCount = 0;

					do {
						inputString = r.ReadLine();
						if (inputString != null && inputString != string.Empty) {
							str = inputString.Split(stringSeparators, StringSplitOptions.None);

							bool fileDownload = false;
							// fileCount counts every non-empty row, not only archives, and feeds
							// the progress text.
							fileCount++;
							// Rows of type 9 name an archive in field 2 and its byte size in field
							// 6; it is fetched when missing locally or when its length differs.
							if (str[1] == "9" && IsInsideFolder(folder + "/" + str[2]))
							{
								if (System.IO.File.Exists (folder + "/" + str[2])) {
									FileInfo fi = new FileInfo(folder + "/" + str[2]);
									if (fi.Length != float.Parse(str[6]))
									{
										fileDownload = true;
									}
								} 
								else 
								{
									fileDownload = true;
								}
								
								if (fileDownload)
								{
									WWW texloader = new WWW ( server + "/downloads/" + str[2]);
									while (!texloader.isDone)
									{
										if (progressLabel != null)
										{
											progressLabel.text = fileCount.ToString() + "/2  %" + Mathf.Round(texloader.progress * 100).ToString();
										}
										yield return null;
									}
									
									if (texloader.error == null)
									{
										// Extracts into a folder named after the archive minus its
										// last four characters; both this folder and the archive
										// path must resolve inside persistentDataPath.
										string extractPath = folder + "/" + str[2].Substring(0, str[2].Length - 4) + "/";
										if (IsInsideFolder(extractPath))
										{
											System.IO.File.WriteAllBytes (folder + "/" + str[2], texloader.bytes);
											int result = lzma.doDecompress7zip(folder + "/" + str[2], extractPath, false, false, null);
											Debug.Log ("LZMA Return " + result);
										}
									}
								}
							}
						}
					} while (inputString != null);
				}
				r.Close();
				downloading = false;
				// Reloading runs Start again with runnedBefore set, so the download panel is not
				// shown again.
				Application.LoadLevel(Application.loadedLevelName);
			}
		}
	}

	public void exitProgram()
	{
		Application.Quit();
	}

	public void startDownload()
	{
		StartCoroutine(LoadProducts(servers[0]));
	}

	private bool IsInsideFolder(string path)
	{
		// A trailing separator keeps a sibling like "/data/app2" from passing as inside
		// "/data/app"; "/data/app/../x" resolves to "/data/x" and fails.
		string baseFull = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
		if (!baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()))
		{
			baseFull += Path.DirectorySeparatorChar;
		}
		string full = Path.GetFullPath(path);
		return full.StartsWith(baseFull, StringComparison.Ordinal);
	}

	private static int CountLinesInFile(string f)
	{
		int count = 0;
		using(StreamReader r = new StreamReader(f))
		{
			string line;
			while((line = r.ReadLine ()) != null)
			{
				if (line != string.Empty) count++;
			}
		}
		// Subtracts one for the header line, so an empty file gives -1.
		return count - 1;
	}

	string[] str;
}
