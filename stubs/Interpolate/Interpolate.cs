// Stand-in for the Interpolate easing script: Ease(EaseType) gives the easing function; the maths is real.
public static class Interpolate
{
	/// <summary>The value at elapsed time of a move from start by distance over duration.</summary>
	public delegate float Function(float start, float distance, float elapsed, float duration);

	public enum EaseType { EaseOutQuint }

	/// <summary>EaseOutQuint is the one type there is.</summary>
	public static Function Ease(EaseType type) { return EaseOutQuint; }

	/// <summary>distance * ((t - 1)^5 + 1) + start, with t = elapsed / duration and elapsed clamped to duration.</summary>
	static float EaseOutQuint(float start, float distance, float elapsed, float duration)
	{
		float t = duration <= 0f || elapsed >= duration ? 1f : elapsed / duration;
		t -= 1f;
		return distance * (t * t * t * t * t + 1f) + start;
	}
}
