using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Drives the scenes that example/ builds: loads one, as at a fresh start, in a new data folder
// (with the catalog's products.cfg and unpacked archives when asked) and steps its frames.
static class Host {
	public static string Data;

	public static void Load(string scene, bool catalog = false, RuntimePlatform platform = RuntimePlatform.WindowsEditor, string server = "http://127.0.0.1:9") {
		Data = Path.Combine(Path.GetTempPath(), "catalog-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Data);
		if (catalog) {
			string source = Path.Combine(AppContext.BaseDirectory, "catalog");
			File.Copy(source + "/products.cfg", Data + "/products.cfg");
			foreach (string archive in new[] { "icons", "textures" })
				lzma.doDecompress7zip(source + "/downloads/" + archive + "1.7z", Data + "/" + archive + "/", false, false, null);
		}
		Application.persistentDataPath = Data;
		Application.platform = platform;
		TextureLoader.runnedBefore = TextureLoader.resetBefore = false;
		typeof(ObjectController).GetField("roomWood", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
		Scenes.server = server;
		Scenes.Register();
		Player.Load(scene);
		Frames(2);
	}

	public static void Frames(int count, float deltaTime = 0.02f) {
		for (int i = 0; i < count; i++) Player.Frame(deltaTime);
	}

	// Steps frames in real time until the condition holds (a download or an upload).
	public static bool Until(Func<bool> condition) {
		for (int i = 0; i < 3000 && !condition(); i++) {
			Player.Frame(0.02f);
			Thread.Sleep(5);
		}
		return condition();
	}

	// What the action prints (the engine's log and the host's output).
	public static string Printed(Action action) {
		var shown = new StringWriter();
		TextWriter standard = Console.Out;
		Console.SetOut(shown);
		try { action(); } finally { Console.SetOut(standard); }
		return shown.ToString();
	}

	public static GameObject Find(string name) { return Player.Find(name); }
	public static T Get<T>(string name) where T : Component { return Player.Find(name).GetComponent<T>(); }
	public static string Text(string label) { return Get<UILabel>(label).text; }
	public static bool Plays(string tween) { return Get<UITweener>(tween).factor > 0; }

	// Clicks catalog cells into the ObjectController, as its list buttons do.
	public static ObjectController Place(params string[] cells) {
		var controller = Get<ObjectController>("ObjectController");
		foreach (string cell in cells) controller.createObject(Find(cell));
		Frames(1);
		return controller;
	}

	public static string[] Codes(ObjectController c) { return c.objects.Select(o => o.name.Substring(9, 5)).ToArray(); }
	public static Material Slot(GameObject go, string child = null) {
		Transform t = child == null ? go.transform : go.transform.Cast<Transform>().First(x => x.name == child);
		return t.GetComponent<MeshRenderer>().materials[0];
	}
}
