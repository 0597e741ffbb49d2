using UnityEngine;

// holds the data of a scripted glitch event of a level
[System.Serializable]
public class ScriptableGlitchEvent {
	public GlitchEventType Type;
	public bool SpawnContinuously;
	public float SpawnAfter = 10f;

	// ToString('following parameter order')
	public override string ToString () {
		// The type is written as its integer value, so reordering GlitchEventType changes the
		// meaning of saved levels.
		return string.Format("{0}:{1}:{2}", (int)Type, SpawnAfter.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture), SpawnContinuously.ToString());
	}

	// parses the 'Type:SpawnAfter:SpawnContinuously' format back into an event
	public static ScriptableGlitchEvent FromString ( string encodedData ) {
		ScriptableGlitchEvent result = new ScriptableGlitchEvent();

		// seperates 'ScriptedGlitchEvent' format into string components that we can instantiate
		string[] parts = encodedData.Split(':');
		// Too few parts returns an event with default values, a SpawnAfter of 10, instead of
		// throwing.
		if (parts.Length < 3) {
			Debug.LogWarning("[ScriptableGlitchEvent]::Encoded data has incorrect format: " + encodedData);
			return result;
		}

		result.Type = (GlitchEventType)int.Parse(parts[0]);
		// SpawnAfter is written with one decimal, so 12.35 reads back as 12.4.
		result.SpawnAfter = float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture);
		result.SpawnContinuously = bool.Parse(parts[2]);
		return result;
	}
}
