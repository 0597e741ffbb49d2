/*
 * Holds the settings of one level, built either by parsing the JSON level string that
 * LevelDesigner.ToString writes or by copying a LevelDesigner's fields directly. Both constructors
 * set every property, and the private setters keep the values fixed after construction.
 * LevelContainer creates it. LevelProgress reads the score targets to count medals.
 * IterationLevelTracker reads the time limit, the score targets and the scripted events when an
 * Iteration round begins.
 */
using System.Collections.Generic;
using System.Globalization;

using Common.Save.JSON;

// this object determines how our level is setup (obv. called from the LevelContainer)
public class LevelInfo {

	// parses a serialised level string
	public LevelInfo (string s) {
		// Every key here is read without a presence check, "time-limit" included, unlike
		// LevelDesigner.FromString. The "lvl" key is not read, because the level number is kept by
		// LevelContainer.
		JSONObject sObj = JSONObject.Parse(s); 
		
		// Whole-number settings are stored as JSON numbers and are cast to int here.
		UnlocksAt				= (int)sObj.GetNumber("lvl-unlock");
		ScoreTargetBronze		= (int)sObj.GetNumber("sc-br");
		ScoreTargetSilver		= (int)sObj.GetNumber("sc-si");
		ScoreTargetGold			= (int)sObj.GetNumber("sc-go");
		// The time limit and all chances are stored as strings with a '.' decimal point, so they
		// are parsed with the invariant culture whatever the device's locale.
		RoundTimeLimit			= float.Parse(sObj.GetString("time-limit"), CultureInfo.InvariantCulture);

		// Each curve is rebuilt by its own static FromString from the string its ToString
		// produced.
		GlitchSpawnTime			= VariableAnimationCurve.FromString(	sObj.GetString("gl-time"));
		BlankScreenSpawnChance 	= float.Parse(sObj.GetString("gl-blsc-sc"), CultureInfo.InvariantCulture);
		DivideByZeroSpawnChance = float.Parse(sObj.GetString("gl-dbz-sc"), CultureInfo.InvariantCulture);
		EnemyChipsSpawnChance	= float.Parse(sObj.GetString("gl-echip-sc"), CultureInfo.InvariantCulture);
		EnemyRGBSpawnChance		= float.Parse(sObj.GetString("gl-ergb-sc"), CultureInfo.InvariantCulture);
		FrameRateSpawnChance	= float.Parse(sObj.GetString("gl-fr-sc"), CultureInfo.InvariantCulture);
		GridDestructionSpawnChance = float.Parse(sObj.GetString("gl-grid-sc"), CultureInfo.InvariantCulture);
		PlayerChipsSpawnChance	= float.Parse(sObj.GetString("gl-pchip-sc"), CultureInfo.InvariantCulture);
		PlayerRGBSpawnChance	= float.Parse(sObj.GetString("gl-prgb-sc"), CultureInfo.InvariantCulture);
		PlayerTrailSpawnChance	= float.Parse(sObj.GetString("gl-ptrl-sc"), CultureInfo.InvariantCulture);
		ScreenGrabSpawnChance	= float.Parse(sObj.GetString("gl-scgr-sc"), CultureInfo.InvariantCulture);
		TapToDismissSpawnChance = float.Parse(sObj.GetString("gl-ttd-sc"), CultureInfo.InvariantCulture);
		TimeWarpingSpawnChance	= float.Parse(sObj.GetString("gl-twarp-sc"), CultureInfo.InvariantCulture);

		// A new list is made for every instance, so it is empty rather than null when the string
		// has no "gl-events" key.
		ScriptedEvents = new List<ScriptableGlitchEvent>();
		if (sObj.ContainsKey("gl-events")) {
			string[] glEventParts = sObj.GetString("gl-events").Split(';');
			for (int i = 0; i < glEventParts.Length; i++) {
				// Empty parts are skipped, so the ';' that ends each event adds nothing: "a;b;"
				// gives two events, and a string without the final ';' still gives both.
				if (string.IsNullOrEmpty(glEventParts[i])) {
					continue;
				}
				ScriptedEvents.Add(ScriptableGlitchEvent.FromString(glEventParts[i]));
			}
		}

		AddFragSpawnTime		= SpawnCurve.FromString(sObj.GetString("fr-ad-sc"));
		ChaosFragSpawnTime		= SpawnCurve.FromString(sObj.GetString("fr-ch-sc"));
		DefragFragSpawnTime		= SpawnCurve.FromString(sObj.GetString("fr-df-sc"));
		DestroyFragSpawnTime	= SpawnCurve.FromString(sObj.GetString("fr-de-sc"));
		HaltFragSpawnTime		= SpawnCurve.FromString(sObj.GetString("fr-ha-sc"));
		HideFragSpawnTime		= SpawnCurve.FromString(sObj.GetString("fr-hi-sc"));
		OverclockFragSpawnTime	= SpawnCurve.FromString(sObj.GetString("fr-ov-sc"));
		FragTimeToLive			= VariableAnimationCurve.FromString(sObj.GetString("fr-ttl"));

		BlockEnemySpawnTime		= SpawnCurve.FromString(sObj.GetString("pr-bl-sc"));
		SearchEnemySpawnTime	= SpawnCurve.FromString(sObj.GetString("pr-se-sc"));
		HuntEnemySpawnTime		= SpawnCurve.FromString(sObj.GetString("pr-hu-sc"));
		EnemyTimeToLive			= VariableAnimationCurve.FromString(sObj.GetString("pr-ttl"));
	}

	// same as above, except if we have a LevelDesigner - do the normal stuff
	// of passing various level values across.
	public LevelInfo (LevelDesigner level) {
		UnlocksAt				= level.UnlocksAt;
		ScoreTargetBronze		= level.ScoreTargetBronze;
		ScoreTargetSilver		= level.ScoreTargetSilver;
		ScoreTargetGold			= level.ScoreTargetGold;
		RoundTimeLimit			= level.RoundTimeLimit;
		
		GlitchSpawnTime			= level.GlitchSpawnTime;
		// Values are taken as they are, without the string round trip, so chances keep full
		// precision instead of being cut to two decimals.
		BlankScreenSpawnChance	= level.BlankScreenSpawnChance;
		DivideByZeroSpawnChance	= level.DivideByZeroSpawnChance;
		EnemyChipsSpawnChance	= level.EnemyChipsSpawnChance;
		EnemyRGBSpawnChance		= level.EnemyRGBSpawnChance;
		FrameRateSpawnChance	= level.FrameRateSpawnChance;
		GridDestructionSpawnChance	= level.GridDestructionSpawnChance;
		PlayerChipsSpawnChance	= level.PlayerChipsSpawnChance;
		PlayerRGBSpawnChance	= level.PlayerRGBSpawnChance;
		PlayerTrailSpawnChance	= level.PlayerTrailSpawnChance;
		ScreenGrabSpawnChance	= level.ScreenGrabSpawnChance;
		TapToDismissSpawnChance = level.TapToDismissSpawnChance;
		TimeWarpingSpawnChance	= level.TimeWarpingSpawnChance;

		// Copying the list means later changes to the designer's list, such as the Clear in its
		// FromString, leave this one alone. The events inside are still the same objects.
		ScriptedEvents			= new List<ScriptableGlitchEvent>(level.ScriptedEvents);

		AddFragSpawnTime		= level.AddFragSpawnTime;
		ChaosFragSpawnTime		= level.ChaosFragSpawnTime;
		DefragFragSpawnTime		= level.DefragFragSpawnTime;
		DestroyFragSpawnTime	= level.DestroyFragSpawnTime;
		HaltFragSpawnTime		= level.HaltFragSpawnTime;
		HideFragSpawnTime		= level.HideFragSpawnTime;
		OverclockFragSpawnTime	= level.OverclockFragSpawnTime;
		FragTimeToLive			= level.FragTimeToLive;

		BlockEnemySpawnTime		= level.BlockEnemySpawnTime;
		SearchEnemySpawnTime	= level.SearchEnemySpawnTime;
		HuntEnemySpawnTime		= level.HuntEnemySpawnTime;
		EnemyTimeToLive			= level.EnemyTimeToLive;
	}

	// explains itself
	public int UnlocksAt {
		get;
		private set;
	}
	/// <summary>
	/// This is worked out again on every read against the player's current level, so it changes as
	/// they level up. With UnlocksAt 5 it is true at level 4 and false at level 5, the same test
	/// LevelContainer.CheckForLockStatus uses.
	/// </summary>
	public bool IsLocked{
		get {
			return UnlocksAt > ExpManager.Instance.Level;
		}
	}

	/// <summary>
	/// LevelProgress counts a medal once the best score reaches a target (&gt;=), while
	/// IterationLevelTracker announces one only when a round's score goes above it. With a target
	/// of 1000, a score of exactly 1000 counts in progress but shows no in-round message.
	/// </summary>
	public int ScoreTargetBronze {
		get;
		private set;
	}
	public int ScoreTargetSilver {
		get;
		private set;
	}
	public int ScoreTargetGold {
		get;
		private set;
	}

	/// <summary>
	/// IterationLevelTracker copies this into its own field and ends the round once RoundTime is
	/// greater than it.
	/// </summary>
	public float RoundTimeLimit {
		get;
		private set;
	}

	public VariableAnimationCurve 	GlitchSpawnTime {
		get;
		private set;
	}
	public float BlankScreenSpawnChance	{
		get;
		private set;
	}
	public float DivideByZeroSpawnChance {
		get;
		private set;
	}
	public float EnemyChipsSpawnChance {
		get;
		private set;
	}
	public float EnemyRGBSpawnChance {
		get;
		private set;
	}
	public float FrameRateSpawnChance {
		get;
		private set;
	}
	public float GridDestructionSpawnChance {
		get;
		private set;
	}
	public float PlayerChipsSpawnChance {
		get;
		private set;
	}
	public float PlayerRGBSpawnChance {
		get;
		private set;
	}
	public float PlayerTrailSpawnChance {
		get;
		private set;
	}
	public float ScreenGrabSpawnChance {
		get;
		private set;
	}
	public float TapToDismissSpawnChance {
		get;
		private set;
	}
	public float TimeWarpingSpawnChance {
		get;
		private set;
	}

	/// <summary>
	/// IterationLevelTracker copies these into its own list and removes events from that copy as
	/// they fire, so this list stays whole for the next round.
	/// </summary>
	public List<ScriptableGlitchEvent> ScriptedEvents {
		get;
		private set;
	}

	/// <summary>
	/// This class only stores the fragment and program curves. Other code reads them.
	/// </summary>
	public SpawnCurve AddFragSpawnTime {
		get;
		private set;
	}
	public SpawnCurve ChaosFragSpawnTime {
		get;
		private set;
	}
	public SpawnCurve DefragFragSpawnTime {
		get;
		private set;
	}
	public SpawnCurve DestroyFragSpawnTime {
		get;
		private set;
	}
	public SpawnCurve HaltFragSpawnTime {
		get;
		private set;
	}
	public SpawnCurve HideFragSpawnTime {
		get;
		private set;
	}
	public SpawnCurve OverclockFragSpawnTime {
		get;
		private set;
	}
	public VariableAnimationCurve FragTimeToLive {
		get;
		private set;
	}

	public SpawnCurve BlockEnemySpawnTime {
		get;
		private set;
	}
	public SpawnCurve SearchEnemySpawnTime {
		get;
		private set;
	}
	public SpawnCurve HuntEnemySpawnTime {
		get;
		private set;
	}
	public VariableAnimationCurve EnemyTimeToLive {
		get;
		private set;
	}
}
