// Stand-in for NGUI (Tasharen's UI toolkit for Unity): event lists and input (EventDelegate, UIButton, UIEventTrigger, UIToggle, UICamera).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

/// <summary>
/// One entry of an event list: a callback, or a component and the name of a parameterless method on it
/// (as a scene's button names them), called by reflection.
/// </summary>
[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	public MonoBehaviour target;
	public string methodName;
	public bool oneShot;
	Callback mCallback;

	public EventDelegate() { }
	public EventDelegate(Callback call) { mCallback = call; }
	public EventDelegate(MonoBehaviour target, string methodName) { this.target = target; this.methodName = methodName; }

	/// <summary>Runs the callback or the named method; false when there is nothing (left) to run.</summary>
	public bool Execute()
	{
		if (mCallback != null)
		{
			if (mCallback.Target is UnityEngine.Object o && o == null) return false;
			mCallback();
			return true;
		}
		if (target == null || string.IsNullOrEmpty(methodName)) return false;
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			MethodInfo m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			if (m == null) continue;
			try { m.Invoke(target, null); }
			catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
			return true;
		}
		return false;
	}

	/// <summary>Adds the callback unless the list has it already; answers its entry.</summary>
	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot = false)
	{
		foreach (EventDelegate d in list)
			if (d != null && d.mCallback != null && d.mCallback.Equals(callback)) return d;
		EventDelegate ed = new EventDelegate(callback) { oneShot = oneShot };
		list.Add(ed);
		return ed;
	}

	public static void Add(List<EventDelegate> list, EventDelegate ev, bool oneShot = false)
	{
		if (ev == null || list.Contains(ev)) return;
		ev.oneShot = oneShot;
		list.Add(ev);
	}

	/// <summary>Runs every entry in order; one-shot entries are removed after they ran.</summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count; i++)
		{
			EventDelegate d = list[i];
			if (d == null) continue;
			d.Execute();
			if (!d.oneShot) continue;
			int at = list.IndexOf(d);
			if (at < 0) continue;
			list.RemoveAt(at);
			if (at <= i) i--;
		}
	}
}

public class UIButton : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();

	void OnClick()
	{
		if (enabled) EventDelegate.Execute(onClick);
	}
}

public class UIEventTrigger : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();

	void OnClick()
	{
		if (enabled) EventDelegate.Execute(onClick);
	}
}

/// <summary>A checkbox: a click flips it; every change of value runs onChange, with current set to it.</summary>
public class UIToggle : MonoBehaviour
{
	public static UIToggle current = null;

	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] bool mIsActive;

	public bool value
	{
		get { return mIsActive; }
		set
		{
			if (mIsActive == value) return;
			mIsActive = value;
			UIToggle before = current;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = before; }
		}
	}

	void OnClick()
	{
		if (enabled) value = !value;
	}
}

/// <summary>
/// Sits on the UI camera's object. Input reaches the UI through Notify, which keeps the current touch up to
/// date and sends the event to the object's scripts.
/// </summary>
public class UICamera : MonoBehaviour
{
	public enum ControlScheme { Mouse, Touch, Controller }
	public enum ClickNotification { None, Always, BasedOnDelta }

	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 delta;
		public Vector2 totalDelta;
		public GameObject current;
		public GameObject pressed;
		public ClickNotification clickNotification = ClickNotification.Always;
	}

	public delegate void VoidDelegate(GameObject go);

	public static VoidDelegate onClick = null;
	public static ControlScheme currentScheme = ControlScheme.Touch;
	public static MouseOrTouch currentTouch = new MouseOrTouch();
	public static int currentTouchID = -1;
	public static Camera currentCamera = null;
	public static Vector3 lastWorldPosition = Vector3.zero;
	static Camera mMainCamera = null;

	/// <summary>The camera of the first UICamera that woke.</summary>
	public static Camera mainCamera { get { return mMainCamera; } set { mMainCamera = value; } }

	void Awake()
	{
		if (mMainCamera == null) mMainCamera = GetComponent<Camera>();
	}

	/// <summary>
	/// A tap on an object, as a touch gives it: press, release, then onClick and the click. An object whose collider
	/// is disabled is not hit, so it gets nothing.
	/// </summary>
	public static void Tap(GameObject go)
	{
		Collider hit = go.GetComponent<Collider>();
		if (hit != null && !hit.enabled) return;
		Notify(go, "OnPress", true);
		Notify(go, "OnPress", false);
		if (go.activeInHierarchy && onClick != null) onClick(go);
		Notify(go, "OnClick", null);
	}

	/// <summary>
	/// Sends funcName (with obj, or without an argument when obj is null) to the scripts of an active object. For
	/// "OnPress" (bool) and "OnDrag" (Vector2 screen delta) it first updates the current touch: a press starts a
	/// gesture at currentTouch.pos, setting lastWorldPosition to the point under it on the object's plane; a drag
	/// moves pos and adds to totalDelta.
	/// </summary>
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go == null || !go.activeInHierarchy) return;
		if (currentCamera == null) currentCamera = mainCamera;
		MouseOrTouch touch = currentTouch;
		touch.current = go;
		if (funcName == "OnPress" && obj is bool pressed)
		{
			touch.delta = Vector2.zero;
			if (pressed)
			{
				touch.pressed = go;
				touch.totalDelta = Vector2.zero;
				touch.clickNotification = ClickNotification.Always;
				lastWorldPosition = PointOnPlane(go, touch.pos);
			}
		}
		else if (funcName == "OnDrag" && obj is Vector2 delta)
		{
			touch.delta = delta;
			touch.pos += delta;
			touch.totalDelta += delta;
		}
		if (obj == null) go.SendMessage(funcName, SendMessageOptions.DontRequireReceiver);
		else go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
		if (funcName == "OnPress" && obj is bool p && !p) touch.pressed = null;
	}

	static Vector3 PointOnPlane(GameObject go, Vector2 screenPos)
	{
		if (currentCamera == null) return go.transform.position;
		Ray ray = currentCamera.ScreenPointToRay(screenPos);
		Plane plane = new Plane(currentCamera.transform.rotation * Vector3.back, go.transform.position);
		float dist;
		return plane.Raycast(ray, out dist) ? ray.GetPoint(dist) : go.transform.position;
	}
}
