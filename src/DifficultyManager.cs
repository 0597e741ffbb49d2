/*
 * Holds the difficulty settings of the level being played and turns them into values for the
 * current moment of a round. A LoadLevel overload copies a level's round time limit, glitch spawn
 * chances, and spawn and lifetime curves into properties that only this class can set.
 * GetFloatValue then evaluates one of those curves at a point taken from either the game's
 * corruption or the elapsed round time as a fraction of that limit. LoadLevel has to run before
 * GetFloatValue, because RoundTimeToCritical stays 0 until then.
 */
using UnityEngine;

public class DifficultyManager : MonoBehaviour {
	/// <summary>
	/// These thresholds are compile-time constants, so changing them means rebuilding every caller
	/// that reads them.
	/// </summary>
	[Header("Corruption Values")]
	public const float CORRUPTION_THRESHOLD_MID = 0.4f;
	public const float CORRUPTION_THRESHOLD_HIGH = 0.6f;
	public const float CORRUPTION_THRESHOLD_CRITICAL = 0.8f;

	/// <summary>
	/// Unlike the constants above, public fields of a MonoBehaviour are serialized by Unity, so
	/// each instance can carry values set in the Inspector.
	/// </summary>
	public float SPEED_INCREASE_ON_COLLECT = 0.012f;

	[Header("Score Values")]
	public float MULTIPLIER_CAP = 8.99f;
	public float MULTIPLIER_TIME_LIMIT = 9.2f;
	public float MULTIPLIER_GAIN_VALUE = 0.7f;
	public float AVERAGE_SCORE_PER_MINUTE = 120000;
	public float FRAGMENT_SCORE_DECAY_TIME = 2.5f;


	/// <summary>
	/// The denominator of every time-based curve lookup below. A round time equal to this value
	/// maps to the end of a curve.
	/// </summary>
	public float RoundTimeToCritical { get; private set; }

	public VariableAnimationCurve GlitchSpawnTime { get; private set; }

	public float BlankScreenSpawnChance { get; private set; }
	public float DivideByZeroSpawnChance { get; private set; }
	public float EnemyChipsSpawnChance { get; private set; }
	public float EnemyRGBSpawnChance { get; private set; }
	public float FrameRateSpawnChance { get; private set; }
	public float GridDestructionSpawnChance { get; private set; }
	public float PlayerChipsSpawnChance { get; private set; }
	public float PlayerRGBSpawnChance { get; private set; }
	public float PlayerTrailSpawnChance { get; private set; }
	public float ScreenGrabSpawnChance { get; private set; }
	public float TapToDismissSpawnChance { get; private set; }
	public float TimeWarpingSpawnChance { get; private set; }

	public SpawnCurve AddFragSpawnTime { get; private set; }
	public SpawnCurve ChaosFragSpawnTime { get; private set; }
	public SpawnCurve DefragFragSpawnTime { get; private set; }
	public SpawnCurve DestroyFragSpawnTime { get; private set; }
	public SpawnCurve HaltFragSpawnTime { get; private set; }
	public SpawnCurve HideFragSpawnTime { get; private set; }
	public SpawnCurve OverclockFragSpawnTime { get; private set; }
	public VariableAnimationCurve FragTimeToLive { get; private set; }

	public SpawnCurve BlockEnemySpawnTime { get; private set; }
	public SpawnCurve SearchEnemySpawnTime { get; private set; }
	public SpawnCurve HuntEnemySpawnTime { get; private set; }
	public VariableAnimationCurve EnemyTimeToLive { get; private set; }
	

	/// <summary>
	/// Both LoadLevel overloads copy the same set of values, so a new difficulty setting must be
	/// added to both to take effect from either source.
	/// </summary>
	public void LoadLevel(LevelDesigner info) {
		this.RoundTimeToCritical = info.RoundTimeLimit;

		this.GlitchSpawnTime = info.GlitchSpawnTime;

		this.BlankScreenSpawnChance	  = info.BlankScreenSpawnChance;
		this.DivideByZeroSpawnChance  = info.DivideByZeroSpawnChance;
		this.EnemyChipsSpawnChance    = info.EnemyChipsSpawnChance;
		this.EnemyRGBSpawnChance      = info.EnemyRGBSpawnChance;
		this.FrameRateSpawnChance     = info.FrameRateSpawnChance;
		this.GridDestructionSpawnChance = info.GridDestructionSpawnChance;
		this.PlayerChipsSpawnChance   = info.PlayerChipsSpawnChance;
		this.PlayerRGBSpawnChance     = info.PlayerRGBSpawnChance;
		this.PlayerTrailSpawnChance   = info.PlayerTrailSpawnChance;
		this.ScreenGrabSpawnChance    = info.ScreenGrabSpawnChance;
		this.TapToDismissSpawnChance  = info.TapToDismissSpawnChance;
		this.TimeWarpingSpawnChance   = info.TimeWarpingSpawnChance;

		this.AddFragSpawnTime         = info.AddFragSpawnTime;
		this.ChaosFragSpawnTime       = info.ChaosFragSpawnTime;
		this.DefragFragSpawnTime      = info.DefragFragSpawnTime;
		this.DestroyFragSpawnTime     = info.DestroyFragSpawnTime;
		this.HaltFragSpawnTime        = info.HaltFragSpawnTime;
		this.HideFragSpawnTime        = info.HideFragSpawnTime;
		this.OverclockFragSpawnTime   = info.OverclockFragSpawnTime;
		this.FragTimeToLive           = info.FragTimeToLive;

		this.BlockEnemySpawnTime      = info.BlockEnemySpawnTime;
		this.SearchEnemySpawnTime     = info.SearchEnemySpawnTime;
		this.HuntEnemySpawnTime       = info.HuntEnemySpawnTime;
		this.EnemyTimeToLive          = info.EnemyTimeToLive;
	}
	
	/// <summary>
	/// Same copy as the LevelDesigner overload, but taken from a LevelInfo.
	/// </summary>
	public void LoadLevel(LevelInfo info) {
		this.RoundTimeToCritical = info.RoundTimeLimit;

		this.GlitchSpawnTime = info.GlitchSpawnTime;

		this.BlankScreenSpawnChance	  = info.BlankScreenSpawnChance;
		this.DivideByZeroSpawnChance  = info.DivideByZeroSpawnChance;
		this.EnemyChipsSpawnChance    = info.EnemyChipsSpawnChance;
		this.EnemyRGBSpawnChance      = info.EnemyRGBSpawnChance;
		this.FrameRateSpawnChance     = info.FrameRateSpawnChance;
		this.GridDestructionSpawnChance = info.GridDestructionSpawnChance;
		this.PlayerChipsSpawnChance   = info.PlayerChipsSpawnChance;
		this.PlayerRGBSpawnChance     = info.PlayerRGBSpawnChance;
		this.PlayerTrailSpawnChance   = info.PlayerTrailSpawnChance;
		this.ScreenGrabSpawnChance    = info.ScreenGrabSpawnChance;
		this.TapToDismissSpawnChance  = info.TapToDismissSpawnChance;
		this.TimeWarpingSpawnChance   = info.TimeWarpingSpawnChance;

		this.AddFragSpawnTime         = info.AddFragSpawnTime;
		this.ChaosFragSpawnTime       = info.ChaosFragSpawnTime;
		this.DefragFragSpawnTime      = info.DefragFragSpawnTime;
		this.DestroyFragSpawnTime     = info.DestroyFragSpawnTime;
		this.HaltFragSpawnTime        = info.HaltFragSpawnTime;
		this.HideFragSpawnTime        = info.HideFragSpawnTime;
		this.OverclockFragSpawnTime   = info.OverclockFragSpawnTime;
		this.FragTimeToLive           = info.FragTimeToLive;

		this.BlockEnemySpawnTime      = info.BlockEnemySpawnTime;
		this.SearchEnemySpawnTime     = info.SearchEnemySpawnTime;
		this.HuntEnemySpawnTime       = info.HuntEnemySpawnTime;
		this.EnemyTimeToLive          = info.EnemyTimeToLive;
	}

	/// <summary>
	/// Rescales a 0-to-1 progress value onto the curve's own time range and evaluates the curve
	/// there.
	/// </summary>
	public float GetFloatValue(VariableAnimationCurve vac) {
		// The time of the last key sets the curve's length, so the curve needs at least one key.
		// With an empty key array this index is out of range.
		float maxTime = vac.Curve.keys[vac.Curve.keys.Length - 1].time;
		if (vac.IsBasedOnCorruption) {
			// The product is capped at the last key, so progress past 1 keeps the curve's final
			// value. There is no lower cap.
			return vac.Curve.Evaluate(Mathf.Min(maxTime, GameManager.Instance.Corruption * maxTime));
		} else {
			// Example: with a last key at 5.2, a round time of 15 and a limit of 30, the curve is
			// read at 0.5 × 5.2 = 2.6. A round time of 45 gives 7.8, which is capped to 5.2.
			return vac.Curve.Evaluate(Mathf.Min(maxTime, (GameManager.Instance.Metrics.RoundTime / this.RoundTimeToCritical) * maxTime));
		}
	}

	/// <summary>
	/// SpawnCurve is evaluated directly on the 0-to-1 progress value rather than being rescaled to
	/// key times like the overload above.
	/// </summary>
	public float GetFloatValue(SpawnCurve sc) {
		if (sc.IsBasedOnCorruption) {
			return sc.Evaluate(Mathf.Min(1, GameManager.Instance.Corruption));
		} else {
			// Example: a round time of 45 against a limit of 30 gives 1.5, which is capped to 1.
			return sc.Evaluate(Mathf.Min(1, GameManager.Instance.Metrics.RoundTime / this.RoundTimeToCritical));
		}
	}
}
