using System;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>The start program: does the engine's part, loading the scene and running frames on commands read from standard input.</summary>
public static class Program {
	const string Usage = "commands: wait SECONDS | key KEYNAME | click OBJECTNAME | drag OBJECTNAME DX DY [FRAMES] | touch [FINGERS [SECONDS]] | background | foreground | show | quit";

	/// <summary>Loads the scene, runs its first frame, then follows the commands until quit or end of input.</summary>
	public static void Main() {
		Engine.Reset(Path.Combine(AppContext.BaseDirectory, "save"));
		Scene.Load();
		Engine.Step();
		string line;
		while ((line = Console.ReadLine()) != null) {
			if (!Run(line.Trim())) return;
		}
		Engine.Quit();
	}

	/// <summary>Runs one command; false once the program should end.</summary>
	static bool Run(string line) {
		if (line.Length == 0) return true;
		string[] parts = line.Split(new[] { ' ' }, 2);
		string arg = parts.Length > 1 ? parts[1].Trim() : "";
		string[] args = arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		switch (parts[0]) {
		case "wait":
			float seconds;
			if (!Number(arg, out seconds)) break;
			Engine.Run(seconds);
			return true;
		case "key":
			KeyCode key;
			if (!Enum.TryParse(arg, out key)) break;
			Input.PressKey(key);
			Engine.Step();
			return true;
		case "click":
			GameObject go = Named(arg);
			if (go == null) return true;
			UICamera.Tap(go);
			Engine.Step();
			return true;
		case "drag":
			float dx = 0f, dy = 0f;
			int frames = 10;
			if (args.Length < 3 || args.Length > 4 || !Number(args[1], out dx) || !Number(args[2], out dy)
				|| args.Length == 4 && !int.TryParse(args[3], out frames) || frames < 1) break;
			GameObject dragged = Named(args[0]);
			if (dragged != null) Drag(dragged, new Vector2(dx, dy), frames);
			return true;
		case "touch":
			int fingers = 1;
			float held = 0f;
			if (args.Length > 2 || args.Length > 0 && !int.TryParse(args[0], out fingers) || fingers < 1
				|| args.Length > 1 && !Number(args[1], out held)) break;
			Touch(fingers, held);
			return true;
		case "background":
		case "foreground":
			Engine.ApplicationPause(parts[0] == "background");
			Engine.Step();
			return true;
		case "show":
			Show();
			return true;
		case "quit":
			Engine.Quit();
			return false;
		}
		Console.WriteLine(Usage);
		return true;
	}

	/// <summary>Reads a number written with a point, whatever the machine's culture.</summary>
	static bool Number(string text, out float value) {
		return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
	}

	/// <summary>The scene object of that name; when there is none it says so and answers null.</summary>
	static GameObject Named(string name) {
		GameObject go = Engine.Find(name);
		if (go == null) Console.WriteLine("no object named " + name);
		return go;
	}

	/// <summary>Presses the object, drags it by delta screen units in all, spread evenly over that many frames, and releases it.</summary>
	public static void Drag(GameObject go, Vector2 delta, int frames) {
		UICamera.Notify(go, "OnPress", true);
		for (int i = 0; i < frames; i++) {
			UICamera.Notify(go, "OnDrag", delta / frames);
			Engine.Step();
		}
		UICamera.Notify(go, "OnPress", false);
	}

	/// <summary>Holds that many fingers on the screen for that many seconds, one frame at least: Began on the first frame, Stationary after.</summary>
	public static void Touch(int fingers, float seconds) {
		int frames = Math.Max(1, (int)Math.Round(seconds / Engine.StepSeconds));
		for (int frame = 0; frame < frames; frame++) {
			Touch[] touches = new Touch[fingers];
			for (int i = 0; i < fingers; i++)
				touches[i] = new Touch { fingerId = i, phase = frame == 0 ? TouchPhase.Began : TouchPhase.Stationary };
			Input.SetTouches(touches);
			Engine.Step();
		}
	}

	/// <summary>Prints the text of every label on an active object, with the object's name.</summary>
	static void Show() {
		foreach (GameObject go in Engine.SceneObjects) {
			if (!go.activeInHierarchy) continue;
			foreach (UILabel label in go.GetComponents<UILabel>())
				Console.WriteLine(go.name + ": " + label.text);
		}
	}
}
