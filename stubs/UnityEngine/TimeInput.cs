// Stand-in for Unity's engine runtime (UnityEngine): Time, Input (fed by the start program), KeyCode, Touch, TouchPhase.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		internal static double timeD, unscaledTimeD;
		public static float timeScale = 1f;
		public static float time { get { return (float)timeD; } }
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static int frameCount { get; internal set; }

		internal static void Reset()
		{
			timeD = unscaledTimeD = 0;
			timeScale = 1f;
			deltaTime = unscaledDeltaTime = 0;
			frameCount = 0;
		}
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
		static Touch[] current = new Touch[0];

		// Feed: the key counts as pressed (down and held) during the next frame only.
		public static void PressKey(KeyCode key) { pressed.Add(key); }
		// Feed: these touches are the screen's touches during the next frame only.
		public static void SetTouches(params Touch[] touches) { current = touches ?? new Touch[0]; }

		public static bool GetKeyDown(KeyCode key) { return pressed.Contains(key); }
		public static int touchCount { get { return current.Length; } }
		public static Touch[] touches { get { return (Touch[])current.Clone(); } }
		public static Touch GetTouch(int index) { return current[index]; }

		internal static void EndFrame()
		{
			pressed.Clear();
			current = new Touch[0];
		}
	}

	public enum KeyCode
	{
		Escape = 27, A = 97, D = 100, S = 115, W = 119, UpArrow = 273, DownArrow, RightArrow, LeftArrow
	}
}
