using System;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>The start program: does the engine's part, loading the scene and running frames on commands read from standard input.</summary>
public static class Program {
	const string Usage = "commands: wait SECONDS | key KEYNAME | click OBJECTNAME | touch [FINGERS] | show | quit";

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
		switch (parts[0]) {
		case "wait":
			float seconds;
			if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) break;
			Engine.Run(seconds);
			return true;
		case "key":
			KeyCode key;
			if (!Enum.TryParse(arg, out key)) break;
			Input.PressKey(key);
			Engine.Step();
			return true;
		case "click":
			GameObject go = Engine.Find(arg);
			if (go == null) {
				Console.WriteLine("no object named " + arg);
				return true;
			}
			UICamera.Tap(go);
			Engine.Step();
			return true;
		case "touch":
			int fingers;
			if (!int.TryParse(arg.Length == 0 ? "1" : arg, out fingers) || fingers < 1) break;
			Input.SetTouches(new Touch[fingers]);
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

	/// <summary>Prints the text of every label on an active object, with the object's name.</summary>
	static void Show() {
		foreach (GameObject go in Engine.SceneObjects) {
			if (!go.activeInHierarchy) continue;
			foreach (UILabel label in go.GetComponents<UILabel>())
				Console.WriteLine(go.name + ": " + label.text);
		}
	}
}
