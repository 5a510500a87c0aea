// Replacements for the plug-ins that the scripts call: lzma (7z unpacking, done by SharpCompress),
// ScreenshotManager and MegaGrab. With no renderer here, a picture of the screen is the blank
// placeholder JPEG kept beside this file.
using System;
using System.Collections;
using System.IO;
using SharpCompress.Archives.SevenZip;
using SharpCompress.Common;
using UnityEngine;

public static class lzma {
	// Unpacks every file of the archive into extractionPath, without the archive's folders.
	public static int doDecompress7zip(string filePath, string extractionPath, bool fullPaths, bool progress, string entry) {
		try {
			Directory.CreateDirectory(extractionPath);
			using (SevenZipArchive archive = SevenZipArchive.Open(filePath, null)) {
				foreach (SevenZipArchiveEntry e in archive.Entries) {
					if (e.IsDirectory) continue;
					using (Stream from = e.OpenEntryStream(), to = File.Create(Path.Combine(extractionPath, Path.GetFileName(e.Key)))) from.CopyTo(to);
				}
			}
			return 1;
		} catch (Exception e) {
			Debug.Log("lzma: " + e.Message);
			return -1;
		}
	}
}

public static class Placeholder {
	public static byte[] Jpeg() {
		using (Stream s = typeof(Placeholder).Assembly.GetManifestResourceStream("placeholder.jpg")) {
			var m = new MemoryStream();
			s.CopyTo(m);
			return m.ToArray();
		}
	}
}

public static class ScreenshotManager {
	public static event Action<string> ScreenshotFinishedSaving;
	public static event Action<string> ImageFinishedSaving;

	// Saves a picture of the screen under persistentDataPath/albumName/ at the end of the frame.
	public static IEnumerator Save(string fileName, string albumName, bool callback) {
		yield return null;
		string folder = Path.Combine(Application.persistentDataPath, albumName);
		Directory.CreateDirectory(folder);
		string path = Path.Combine(folder, fileName + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".jpg");
		File.WriteAllBytes(path, Placeholder.Jpeg());
		if (ScreenshotFinishedSaving != null) ScreenshotFinishedSaving(path);
	}
}

public class MegaGrab : MonoBehaviour {
	public byte[] imageJpgBytes;

	public void StartGrab(string fileName) {
		imageJpgBytes = Placeholder.Jpeg();
	}
}
