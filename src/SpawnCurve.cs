using UnityEngine;
using Common;

/// <summary>
/// Spawn rate over time, read from one curve or sampled between a lower and an upper curve; needs
/// at least two keys on each curve it reads to count as set.
/// </summary>
[System.Serializable]
public class SpawnCurve
{
	public AnimationCurve MinimalBounds;
	public AnimationCurve MaximalBounds;
	public bool IsBasedOnCorruption;
	public bool IsBetweenTwoCurves = true;

	public SpawnCurve ()
	{
		MinimalBounds = new AnimationCurve ();
		MaximalBounds = new AnimationCurve ();
	}

	public SpawnCurve (AnimationCurve min, AnimationCurve max)
	{
		MinimalBounds = min;
		MaximalBounds = max;
	}

	public bool HasValue {
		// MaximalBounds is checked only when IsBetweenTwoCurves is set, as only then is it read.
		get { return MinimalBounds.keys.Length > 1 && (!IsBetweenTwoCurves || MaximalBounds.keys.Length > 1); }
	}

	public float Evaluate (float time)
	{
		if (!HasValue) {
			return 0f;
		}

		if (IsBetweenTwoCurves) {
			// Random.Range on floats is inclusive at both ends and still works if the min curve
			// lies above the max curve at this time.
			return Random.Range (MinimalBounds.Evaluate (time), MaximalBounds.Evaluate (time));
		} else {
			return MinimalBounds.Evaluate (time);
		}
	}

	public float EvaluateMidpoint (float time = 0.5f)
	{
		if (!HasValue) {
			return 0f;
		}

		if (IsBetweenTwoCurves) {
			// Deterministic average of the two bounds, e.g. min 2 and max 6 give 4.
			return (MinimalBounds.Evaluate (time) + MaximalBounds.Evaluate (time)) / 2f;
		} else {
			return MinimalBounds.Evaluate (time);
		}
	}

	public override string ToString ()
	{
		// Format is "flag&min" or "flag&min&max", two decimals per curve; FromString reads it
		// back.
		string data = IsBasedOnCorruption ? "1&" : "0&";
		data += Helpers.ConvertAnimCurveToString (MinimalBounds, 2);

		if (IsBetweenTwoCurves) {
			data += "&";
			data += Helpers.ConvertAnimCurveToString (MaximalBounds, 2);
		}

		return data;
	}

	public static SpawnCurve FromString (string encodedData)
	{
		SpawnCurve spawnCurve = new SpawnCurve ();

		// is there corruption data
		// min data
		// is there a max data
		string[] dataParts = encodedData.Split ('&');

		if (dataParts.Length < 2) {
			// corruption, min (max optional)
			Debug.LogWarning ("[SpawnCurve]::Encoded data was not in the correct format. String was not read correctly");
			return spawnCurve;
		}

		// Any first part other than "1" reads as false.
		spawnCurve.IsBasedOnCorruption = dataParts [0] == "1" ? true : false;
		spawnCurve.MinimalBounds = Helpers.ConvertStringToAnimCurve (dataParts [1]);
	
		// A missing third part means a single curve, as ToString writes it.
		if (dataParts.Length > 2) {
			spawnCurve.MaximalBounds = Helpers.ConvertStringToAnimCurve (dataParts [2]);
			spawnCurve.IsBetweenTwoCurves = true;
		} else {
			spawnCurve.IsBetweenTwoCurves = false;
		}

		return spawnCurve;
	}
}
