// Stand-in for the game engine's player loop, level loading, input and settings (UnityEngine): frames
// are run by the host (example/ or a test), one call a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public static class Player {
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Component> pending = new List<Component>();
		static List<Coroutine> routines = new List<Coroutine>();
		static List<AsyncOperation> loading = new List<AsyncOperation>();
		static Dictionary<string, Action> builders = new Dictionary<string, Action>();
		internal static string nextLevel;
		internal static bool quit;

		public static void Register(string level, Action build) { builders[level] = build; }
		public static IEnumerable<GameObject> Objects { get { return objects.ToList(); } }
		public static GameObject Find(string name) { return objects.FirstOrDefault(o => o.name == name); }
		// The components of the active objects in the scene.
		internal static IEnumerable<Component> Live() { return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).ToList(); }

		// Destroys the loaded scene's objects and builds the named one.
		public static void Load(string level) {
			foreach (GameObject o in objects.ToList()) if (o.transform.parent == null) Object.Destroy(o);
			pending.Clear();
			routines.Clear();
			loading.Clear();
			Application.loadedLevelName = level;
			Console.WriteLine("Loaded level " + level);
			if (builders.TryGetValue(level, out Action build)) build();
		}

		public static void Frame(float deltaTime) {
			Time.deltaTime = deltaTime;
			while (pending.Any(c => !c.destroyed && !c.go.asset && c.go.activeInHierarchy)) {
				foreach (Component c in pending.ToList()) {
					if (c.destroyed || c.go.asset) { pending.Remove(c); continue; }
					if (!c.go.activeInHierarchy) continue;
					pending.Remove(c);
					c.awoken = true;
					Send(c, "Awake");
				}
			}
			List<Component> live = Live().ToList();
			foreach (MonoBehaviour b in live.OfType<MonoBehaviour>())
				if (b.awoken && !b.started && b.enabled && !b.destroyed) { b.started = true; Send(b, "Start"); }
			foreach (Component c in live) if (!c.destroyed) c.Step(deltaTime);
			foreach (MonoBehaviour b in live.OfType<MonoBehaviour>())
				if (b.started && b.enabled && !b.destroyed && b.go.activeInHierarchy) Send(b, "Update");
			foreach (Coroutine r in routines.ToList()) {
				if (r.owner.destroyed) { routines.Remove(r); continue; }
				if (!r.owner.go.activeInHierarchy || r.waitFor is WWW w && !w.isDone || r.waitFor is AsyncOperation a && !a.isDone) continue;
				if (!Advance(r)) routines.Remove(r);
			}
			Input.EndFrame();
			foreach (AsyncOperation op in loading.ToList()) {
				if (op.progress < 0.9f) { op.progress = Math.Min(0.9f, op.progress + 0.3f); continue; }
				loading.Remove(op);
				Load(op.level);
				op.isDone = true;
			}
			if (nextLevel != null) { string level = nextLevel; nextLevel = null; Load(level); }
		}

		// Frames in real time until Application.Quit; between frames the host does its part.
		public static void Run(Func<bool> between) {
			var clock = Stopwatch.StartNew();
			double last = 0;
			while (!quit && between()) {
				System.Threading.Thread.Sleep(15);
				double now = clock.Elapsed.TotalSeconds;
				Frame((float)(now - last));
				last = now;
			}
		}

		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine) {
			var r = new Coroutine { owner = owner, routine = routine };
			if (Advance(r)) routines.Add(r);
			return r;
		}

		static bool Advance(Coroutine r) {
			try {
				if (!r.routine.MoveNext()) return false;
				r.waitFor = r.routine.Current;
				return true;
			} catch (Exception e) {
				Console.WriteLine(e);
				return false;
			}
		}

		internal static AsyncOperation LoadAsync(string level) {
			var op = new AsyncOperation { level = level };
			loading.Add(op);
			return op;
		}

		static void Send(Component c, string method) {
			MethodInfo m = Method(c.GetType(), method);
			// Only methods without parameters are called, and their return value is dropped. So a
			// Start written as an IEnumerator gives back an enumerator that is never stepped, and
			// its body never runs here, whereas Unity runs such a Start as a coroutine.
			if (m != null && m.GetParameters().Length == 0) Call(c, m, null);
		}

		// The method of that name, public or not, declared by the type or a base type.
		internal static MethodInfo Method(Type type, string name) {
			for (Type t = type; t != null; t = t.BaseType) {
				MethodInfo m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name);
				if (m != null) return m;
			}
			return null;
		}

		internal static void Call(object target, MethodInfo m, object[] args) {
			try {
				m.Invoke(target, args);
			} catch (TargetInvocationException e) {
				Console.WriteLine(e.InnerException);
			}
		}
	}

	public class AsyncOperation {
		internal string level;
		public float progress;
		public bool isDone;
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor, WebGLPlayer }

	public static class Application {
		public static string persistentDataPath = ".";
		public static RuntimePlatform platform = RuntimePlatform.WindowsEditor;
		public static string loadedLevelName = "";
		public static bool isEditor {
			get { return platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.LinuxEditor; }
		}
		public static void LoadLevel(string name) { Player.nextLevel = name; }
		public static AsyncOperation LoadLevelAsync(string name) { return Player.LoadAsync(name); }
		/// <summary>
		/// Only prints the address; Unity opens it in the system's browser.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("OpenURL " + url); }
		public static void Quit() { Player.quit = true; }
	}

	public static class Time {
		static readonly Stopwatch clock = Stopwatch.StartNew();
		public static float deltaTime;
		public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
	}

	public static class Screen {
		/// <summary>
		/// Fixed, writable values here; in Unity these report the actual screen or window size and
		/// are read-only.
		/// </summary>
		public static int width = 1024;
		public static int height = 768;
		public static int sleepTimeout;
	}

	public static class SleepTimeout {
		public const int NeverSleep = -1;
	}

	public static class Debug {
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogException(Exception exception) { Console.WriteLine(exception); }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch {
		public Vector2 position;
		public TouchPhase phase;
	}

	// The host's pointer: a press counts as a mouse press and as one touch, as on a touch screen.
	public static class Input {
		static bool down, held;
		static Vector3 pointer;
		static TouchPhase phase;
		/// <summary>
		/// Only button 0 is ever reported; Unity also reports buttons 1 and 2.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
		public static bool GetMouseButton(int button) { return button == 0 && held; }
		public static Vector3 mousePosition { get { return pointer; } }
		public static int touchCount { get { return held ? 1 : 0; } }
		public static Touch[] touches { get { return held ? new[] { new Touch { position = pointer, phase = phase } } : new Touch[0]; } }

		public static void Press(float x, float y) { pointer = new Vector3(x, y, 0); down = held = true; phase = TouchPhase.Began; }
		public static void Move(float x, float y) { pointer = new Vector3(x, y, 0); phase = TouchPhase.Moved; }
		public static void Release() { held = false; }
		internal static void EndFrame() { down = false; phase = TouchPhase.Moved; }
	}

	public static class Resources {
		static Dictionary<string, Object> assets = new Dictionary<string, Object>();

		// The host registers an asset; a GameObject registered here leaves the scene and becomes a prefab.
		public static void Add(string path, Object asset) {
			if (asset is GameObject go) foreach (GameObject g in go.Hierarchy()) { g.asset = true; Player.objects.Remove(g); }
			assets[path] = asset;
		}
		public static Object Load(string path) { return assets.TryGetValue(path, out Object o) ? o : null; }
		public static T Load<T>(string path) where T : Object { return Load(path) as T; }
		/// <summary>
		/// Does nothing here; in Unity it frees assets that are no longer referenced and returns an
		/// AsyncOperation.
		/// </summary>
		public static void UnloadUnusedAssets() { }
	}
}
