// Stand-in for NGUI (Tasharen's UI toolkit for Unity): helpers (NGUIMath, NGUITools, RealTime).
using System;
using UnityEngine;

public static class NGUIMath
{
	/// <summary>Moves from towards to, closing the gap exponentially at strength per second.</summary>
	public static float SpringLerp(float from, float to, float strength, float deltaTime)
	{
		return from + (to - from) * Approach(strength, deltaTime);
	}

	public static Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime)
	{
		return from + (to - from) * Approach(strength, deltaTime);
	}

	static float Approach(float strength, float deltaTime)
	{
		return 1f - (float)Math.Exp(-Math.Max(strength, 0f) * deltaTime);
	}

	/// <summary>
	/// Lets a velocity (distance per 1/60 s) decay exponentially at strength per second for deltaTime, and
	/// answers the distance it covers meanwhile.
	/// </summary>
	public static Vector3 SpringDampen(ref Vector3 velocity, float strength, float deltaTime)
	{
		if (strength <= 0f) return velocity * (60f * deltaTime);
		float keep = (float)Math.Exp(-strength * deltaTime);
		Vector3 offset = velocity * (60f * (1f - keep) / strength);
		velocity *= keep;
		return offset;
	}

	/// <summary>World-space bounds of the active widgets at and under trans.</summary>
	public static Bounds CalculateAbsoluteWidgetBounds(Transform trans)
	{
		return WidgetBounds(trans, null);
	}

	/// <summary>Bounds of the active widgets at and under content, in relativeTo's space.</summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
	{
		return WidgetBounds(content, relativeTo);
	}

	static Bounds WidgetBounds(Transform content, Transform relativeTo)
	{
		bool any = false;
		Bounds b = new Bounds(relativeTo != null ? Vector3.zero : content.position, Vector3.zero);
		foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>())
			foreach (Vector3 corner in w.worldCorners)
			{
				Vector3 p = relativeTo != null ? relativeTo.InverseTransformPoint(corner) : corner;
				if (any) b.Encapsulate(p);
				else b = new Bounds(p, Vector3.zero);
				any = true;
			}
		return b;
	}
}

public static class NGUITools
{
	/// <summary>A copy of prefab under parent, at its local origin with no rotation or scale, on the parent's layer.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab, parent.transform);
		Transform t = go.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
		return go;
	}

	public static bool GetActive(GameObject go)
	{
		return go != null && go.activeInHierarchy;
	}

	public static bool GetActive(Behaviour mb)
	{
		return mb != null && mb.enabled && mb.gameObject.activeInHierarchy;
	}
}

public static class RealTime
{
	/// <summary>This frame's step in real time (not scaled by Time.timeScale).</summary>
	public static float deltaTime { get { return Time.unscaledDeltaTime; } }
}
