using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game for a test as a fresh process would: the game's static state back to its
/// starting values, PlayerPrefs in a folder of its own, then the scene loaded as the start program loads it.
/// </summary>
public static class Harness {
	/// <summary>The PlayerPrefs folder of the last start.</summary>
	public static string PrefsFolder;

	/// <summary>Starts a fresh game; pass the folder of an earlier start to read its save back, or a change to the device (such as Screen) made before the scene loads.</summary>
	public static void Start(string prefsFolder = null, Action beforeLoad = null) {
		ResetStatics();
		PrefsFolder = prefsFolder ?? Directory.CreateTempSubdirectory("game-test-").FullName;
		Engine.Reset(PrefsFolder);
		if (beforeLoad != null) beforeLoad();
		Scene.Load();
		Engine.Step();
	}

	/// <summary>Every static field of the game's assembly back to default, then its type initializer run again.</summary>
	static void ResetStatics() {
		foreach (Type type in typeof(Core).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)) {
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				if (!field.IsLiteral && !field.IsInitOnly) {
					field.SetValue(null, null);
				}
			}
			if (type.TypeInitializer != null) {
				// Invoking the initializer through reflection does not run it again; a call from emitted code does.
				DynamicMethod rerun = new DynamicMethod("rerun", null, Type.EmptyTypes, type.Module, true);
				ILGenerator il = rerun.GetILGenerator();
				il.Emit(OpCodes.Call, type.TypeInitializer);
				il.Emit(OpCodes.Ret);
				rerun.Invoke(null, null);
			}
		}
	}

	/// <summary>Runs frames for that many seconds.</summary>
	public static void Wait(float seconds) {
		Engine.Run(seconds);
	}

	/// <summary>Runs frames until the condition holds, for at most that many seconds, and asserts it holds.</summary>
	public static void WaitUntil(Func<bool> done, float max) {
		for (float t = 0f; t < max && !done(); t += 0.05f) Wait(0.05f);
		Assert.True(done());
	}

	/// <summary>The text of the named label.</summary>
	public static string Text(string name) {
		return Get<UILabel>(name).text;
	}

	/// <summary>Taps the named object, as the start program's click command does.</summary>
	public static void Click(string name) {
		GameObject go = Engine.Find(name);
		Assert.True(go != null, "no object named " + name);
		UICamera.Tap(go);
		Engine.Step();
	}

	/// <summary>Goes from the home screen to the game modes and plays Infinite; the round waits for the first key.</summary>
	public static void PlayInfinite() {
		Click("GameModesButton");
		Wait(1f);
		Click("PlayButton");
		Wait(1f);
	}

	/// <summary>Drags the named object by delta in all over that many frames, as the start program's drag command does.</summary>
	public static void Drag(string name, Vector2 delta, int frames) {
		Program.Drag(Engine.Find(name), delta, frames);
	}

	/// <summary>Presses a key for one frame.</summary>
	public static void Key(KeyCode key) {
		Input.PressKey(key);
		Engine.Step();
	}

	/// <summary>The named scene object's component.</summary>
	public static T Get<T>(string name) where T : Component {
		GameObject go = Engine.Find(name);
		Assert.True(go != null, "no object named " + name);
		return go.GetComponent<T>();
	}

	/// <summary>True while that type's static event or delegate field still holds a handler of the target.</summary>
	public static bool Subscribed(Type type, string name, object target) {
		Delegate handlers = (Delegate)type.GetField(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null);
		return handlers != null && handlers.GetInvocationList().Any(h => ReferenceEquals(h.Target, target));
	}
}
