// The start: the engine's part for the scripts. Builds the scenes, runs the frames in real time and
// passes a user's typed commands, one a line, to the scripts (see README.md).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Program {
	/// <summary>
	/// Filled by the reader thread and drained by Between on the frame loop, so two threads use it;
	/// lines wait here in the order typed.
	/// </summary>
	static readonly ConcurrentQueue<string> typed = new ConcurrentQueue<string>();
	/// <summary>
	/// Set by the reader thread once standard input closes; Between ends the run only after this
	/// and an empty queue.
	/// </summary>
	static bool inputEnded;
	static readonly Stopwatch clock = Stopwatch.StartNew();
	/// <summary>
	/// Clock time in seconds before which Between takes no command; only the wait command moves it.
	/// </summary>
	static double waitUntil;

	public static void Main(string[] args) {
		string scene = "SplashScene";
		Application.persistentDataPath = "./data";
		// Flags are read in pairs, so a last flag with no value is ignored, as are unknown flags:
		// --scene Katalog --data ./d loads Katalog and keeps files under ./d.
		for (int i = 0; i + 1 < args.Length; i += 2) {
			if (args[i] == "--data") Application.persistentDataPath = args[i + 1];
			if (args[i] == "--server") Scenes.server = args[i + 1];
			if (args[i] == "--platform") Application.platform = Enum.Parse<RuntimePlatform>(args[i + 1]);
			if (args[i] == "--scene") scene = args[i + 1];
		}
		Directory.CreateDirectory(Application.persistentDataPath);
		Scenes.Register();
		Player.Load(scene);
		new Thread(() => {
			for (string line; (line = Console.ReadLine()) != null;) typed.Enqueue(line);
			inputEnded = true;
		}) { IsBackground = true }.Start();
		Player.Run(Between);
	}

	// One typed command a frame, as a user's clicks come.
	static bool Between() {
		if (clock.Elapsed.TotalSeconds >= waitUntil && typed.TryDequeue(out string line)) {
			if (line.Trim() == "quit") return false;
			// Splitting into at most three parts keeps the inner spaces of the last part: 'color
			// Picker 0 0.5 1' gives color, Picker and '0 0.5 1'. A bad number or a missing word is
			// printed after ? and the run goes on.
			try { Execute(line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries)); }
			catch (Exception e) { Console.WriteLine("? " + e.Message); }
		}
		// Runs on until input is closed, nothing is queued and any wait has passed, so a last
		// 'wait 2' still lets two seconds of frames run.
		return !(inputEnded && typed.IsEmpty && clock.Elapsed.TotalSeconds >= waitUntil);
	}

	static GameObject Find(string name) {
		GameObject go = Player.Find(name);
		if (go == null) throw new ArgumentException("no object " + name);
		return go;
	}

	static void Execute(string[] w) {
		if (w.Length == 0) return;
		switch (w[0]) {
			// The wait counts from now: 'wait 1.5' at 10 s sets waitUntil to 11.5.
			case "wait": waitUntil = clock.Elapsed.TotalSeconds + double.Parse(w[1]); return;
			case "press": UnityEngine.Input.Press(float.Parse(w[1]), float.Parse(w[2])); return;
			case "move": UnityEngine.Input.Move(float.Parse(w[1]), float.Parse(w[2])); return;
			case "release": UnityEngine.Input.Release(); return;
			case "show": Show(Find(w[1])); return;
			case "type": Find(w[1]).GetComponent<UIInput>().value = w.Length > 2 ? w[2] : ""; return;
			case "color":
				float[] c = w[2].Split(' ').Select(float.Parse).ToArray();
				Find(w[1]).GetComponent<UIColorPicker>().Select(new Color(c[0], c[1], c[2]));
				return;
			case "drop":
				GameObject cell = Find(w[1]);
				// A disabled UIDragDropItem refuses the drag; otherwise every behaviour on the
				// target gets OnDrop with the cell object.
				if (cell.GetComponent<UIDragDropItem>().enabled) Find(w[2]).SendMessage("OnDrop", cell);
				else Console.WriteLine(w[1] + " can't be dragged");
				return;
		}
		if (w.Length < 2) throw new ArgumentException("unknown command " + w[0]);
		// The third word becomes the object of that name when one exists, else it stays a string;
		// 'A M B' calls M on A's behaviours with B.
		object arg = w.Length > 2 ? (object)Player.Find(w[2]) ?? w[2] : null;
		Find(w[0]).SendMessage(w[1], arg);
	}

	// Prints the object's state and the public fields and properties of its components.
	static void Show(GameObject go) {
		Console.WriteLine(go.name + " active=" + go.activeSelf + " position=" + go.transform.position + " rotation=" + go.transform.rotation);
		foreach (Component c in go.GetComponents<Component>()) {
			if (c is Transform) continue;
			Console.WriteLine("  " + c.GetType().Name);
			foreach (MemberInfo m in c.GetType().GetMembers(BindingFlags.Public | BindingFlags.Instance)) {
				if (m.DeclaringType == typeof(Component) || m.DeclaringType == typeof(Object) || m.DeclaringType == typeof(object)) continue;
				object v;
				if (m is FieldInfo f) v = f.GetValue(c);
				else if (m is PropertyInfo p && p.GetIndexParameters().Length == 0) v = p.GetValue(c);
				else continue;
				Console.WriteLine("    " + m.Name + " = " + Format(v));
			}
		}
	}

	static string Format(object v) {
		// The overloaded == makes a destroyed object print null; other engine objects print their
		// name, and materials their ToString.
		if (v is Object o) return o == null ? "null" : o is Material ? o.ToString() : o.name;
		if (v is string s) return "\"" + s + "\"";
		// Strings are caught above because they are IEnumerable too; items are formatted by the
		// same rules.
		if (v is IEnumerable e) return "[" + string.Join(", ", e.Cast<object>().Select(Format)) + "]";
		return v == null ? "null" : v.ToString();
	}
}
