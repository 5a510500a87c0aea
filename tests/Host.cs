using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Drives the scenes that example/ builds: loads one in a fresh data folder and steps its frames.
static class Host {
	public static string Data;

	public static void Load(string scene, string server = "http://127.0.0.1:9") {
		Data = Path.Combine(Path.GetTempPath(), "catalog-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Data);
		Application.persistentDataPath = Data;
		Application.platform = RuntimePlatform.WindowsEditor;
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

	public static T Get<T>(string name) where T : Component { return Player.Find(name).GetComponent<T>(); }
}
