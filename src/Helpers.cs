using System;
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// Conversions shared by the game: languages, times, curves to and from text, grid bounds.
/// </summary>
public static class Helpers
{
	/// <summary>
	/// Localization language names, in LanguageID order.
	/// </summary>
	private static readonly string[] LANGUAGE_NAMES = { "English", "French", "German", "Spanish", "Italian", "Portuguese", "Russian" };

	/// <summary>
	/// Reads a Localization language name or a LanguageID name; anything else gives EN.
	/// </summary>
	public static LanguageID StringtoLanguageId(string language)
	{
		int index = Array.IndexOf(LANGUAGE_NAMES, language);
		if (index >= 0)
		{
			return (LanguageID)index;
		}

		LanguageID id;
		return Enum.TryParse(language, out id) && Enum.IsDefined(typeof(LanguageID), id) ? id : LanguageID.EN;
	}

	/// <summary>
	/// The Localization language name of a LanguageID.
	/// </summary>
	public static string LanguageIdToString(LanguageID id)
	{
		return LANGUAGE_NAMES[(int)id];
	}

	/// <summary>
	/// Formats seconds as "hh:mm:ss" or, for any other format, "mm:ss" (minutes may pass 59).
	/// </summary>
	public static string SecondsToTimeString(float seconds, string format)
	{
		int s = (int)seconds;
		return format == "hh:mm:ss"
			? string.Format("{0:00}:{1:00}:{2:00}", s / 3600, s / 60 % 60, s % 60)
			: string.Format("{0:00}:{1:00}", s / 60, s % 60);
	}

	/// <summary>
	/// Writes each key as "time:value:inTangent:outTangent;" with the given decimals.
	/// </summary>
	public static string ConvertAnimCurveToString(AnimationCurve curve, int decimals)
	{
		if (curve == null)
		{
			return string.Empty;
		}

		StringBuilder data = new StringBuilder();
		string format = "F" + decimals;
		foreach (Keyframe key in curve.keys)
		{
			data.Append(key.time.ToString(format, CultureInfo.InvariantCulture)).Append(':')
				.Append(key.value.ToString(format, CultureInfo.InvariantCulture)).Append(':')
				.Append(key.inTangent.ToString(format, CultureInfo.InvariantCulture)).Append(':')
				.Append(key.outTangent.ToString(format, CultureInfo.InvariantCulture)).Append(';');
		}
		return data.ToString();
	}

	/// <summary>
	/// Reads the keys written by ConvertAnimCurveToString; parts without four numbers are skipped.
	/// </summary>
	public static AnimationCurve ConvertStringToAnimCurve(string data)
	{
		AnimationCurve curve = new AnimationCurve();
		foreach (string key in data.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
		{
			string[] values = key.Split(':');
			if (values.Length == 4)
			{
				curve.AddKey(new Keyframe(ParseFloat(values[0]), ParseFloat(values[1]), ParseFloat(values[2]), ParseFloat(values[3])));
			}
		}
		return curve;
	}

	/// <summary>
	/// Writes "flag&amp;keys": 1 when the curve is driven by corruption, then its keys.
	/// </summary>
	public static string ConvertVAnimCurveToString(VariableAnimationCurve curve, int decimals)
	{
		return (curve.IsBasedOnCorruption ? "1&" : "0&") + ConvertAnimCurveToString(curve.Curve, decimals);
	}

	/// <summary>
	/// Reads the "flag&amp;keys" text written by ConvertVAnimCurveToString.
	/// </summary>
	public static VariableAnimationCurve ConvertStringToVAnimCurve(string data)
	{
		string[] parts = data.Split('&');
		VariableAnimationCurve curve = new VariableAnimationCurve();
		curve.IsBasedOnCorruption = parts[0] == "1";
		curve.Curve = ConvertStringToAnimCurve(parts.Length > 1 ? parts[1] : string.Empty);
		return curve;
	}

	/// <summary>
	/// True when the grid position lies within a grid of the given size.
	/// </summary>
	public static bool IsInsideGrid(Vector2 position, int width, int height)
	{
		return position.x >= 0 && position.x < width && position.y >= 0 && position.y < height;
	}

	private static float ParseFloat(string s)
	{
		return float.Parse(s, CultureInfo.InvariantCulture);
	}
}
