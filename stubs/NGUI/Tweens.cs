// Stand-in for NGUI (Tasharen's UI toolkit for Unity): tweens (UITweener, TweenPosition, TweenAlpha, TweenScale, TweenColor).
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs a factor from 0 to 1 (forward) or 1 to 0 (reverse) over duration seconds, of real time unless
/// ignoreTimeScale is off, sampling the tweened value each frame. At the end it disables itself and runs
/// onFinished once, with current set to it.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
	public static UITweener current = null;

	public float duration = 1f;
	public bool ignoreTimeScale = true;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	[SerializeField] protected float mFactor;
	[SerializeField] protected float mDirection = 1f;

	public float tweenFactor { get { return mFactor; } set { mFactor = Mathf.Clamp01(value); } }

	void Update()
	{
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		mFactor = duration > 0f ? Mathf.Clamp01(mFactor + mDirection * delta / duration) : (mDirection > 0f ? 1f : 0f);
		bool done = mDirection > 0f ? mFactor >= 1f : mFactor <= 0f;
		Sample(mFactor, done);
		if (!done) return;
		enabled = false;
		UITweener before = current;
		current = this;
		try { EventDelegate.Execute(onFinished); }
		finally { current = before; }
	}

	public void Sample(float factor, bool isFinished) { OnUpdate(Mathf.Clamp01(factor), isFinished); }

	protected abstract void OnUpdate(float factor, bool isFinished);

	public void PlayForward() { Play(true); }
	public void PlayReverse() { Play(false); }

	public void Play(bool forward)
	{
		mDirection = forward ? 1f : -1f;
		enabled = true;
	}

	/// <summary>Back to the start of the current direction, sampled there.</summary>
	public void ResetToBeginning()
	{
		mFactor = mDirection > 0f ? 0f : 1f;
		Sample(mFactor, false);
	}

	public void AddOnFinished(EventDelegate.Callback del) { EventDelegate.Add(onFinished, del); }
	public void AddOnFinished(EventDelegate del) { EventDelegate.Add(onFinished, del); }

	/// <summary>The tween of type T on go (added if missing), set to play forward from the start over duration.</summary>
	protected static T BeginTween<T>(GameObject go, float duration) where T : UITweener
	{
		T tw = go.GetComponent<T>();
		if (tw == null) tw = go.AddComponent<T>();
		tw.duration = duration;
		tw.mFactor = 0f;
		tw.mDirection = 1f;
		tw.enabled = true;
		return tw;
	}

	/// <summary>A zero duration ends at once: the end value is applied and the tween stops.</summary>
	protected static T EndNowIfInstant<T>(T tw) where T : UITweener
	{
		if (tw.duration > 0f) return tw;
		tw.mFactor = 1f;
		tw.Sample(1f, true);
		tw.enabled = false;
		return tw;
	}
}

/// <summary>Tweens the local position (the world position with worldSpace).</summary>
public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;
	public bool worldSpace;

	public Vector3 value
	{
		get { return worldSpace ? transform.position : transform.localPosition; }
		set { if (worldSpace) transform.position = value; else transform.localPosition = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }

	public void SetStartToCurrentValue() { from = value; }
	public void SetEndToCurrentValue() { to = value; }

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition tp = BeginTween<TweenPosition>(go, duration);
		tp.from = tp.value;
		tp.to = pos;
		return EndNowIfInstant(tp);
	}
}

/// <summary>Tweens the alpha of the widget, or else the panel, on the same object.</summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	UIRect Rect()
	{
		UIRect r = GetComponent<UIWidget>();
		return r != null ? r : GetComponent<UIPanel>();
	}

	public float value
	{
		get { UIRect r = Rect(); return r != null ? r.alpha : 1f; }
		set { UIRect r = Rect(); if (r != null) r.alpha = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = from + (to - from) * factor; }

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha ta = BeginTween<TweenAlpha>(go, duration);
		ta.from = ta.value;
		ta.to = alpha;
		return EndNowIfInstant(ta);
	}
}

/// <summary>Tweens the local scale.</summary>
public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 value { get { return transform.localScale; } set { transform.localScale = value; } }

	protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale ts = BeginTween<TweenScale>(go, duration);
		ts.from = ts.value;
		ts.to = scale;
		return EndNowIfInstant(ts);
	}
}

/// <summary>Tweens the colour of the widget on the same object.</summary>
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		UIWidget w = GetComponent<UIWidget>();
		if (w != null) w.color = Color.Lerp(from, to, factor);
	}
}
