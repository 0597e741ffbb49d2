/*
 * Holds a level's tuning values as public fields that Unity shows in the inspector, and turns them
 * into and back from a JSON level string. ToString writes whole numbers as JSON numbers, the time
 * limit and chances as fixed-format strings, curves through their own ToString, and scripted
 * events as one ';'-terminated string. FromString reads the same keys back into the fields.
 * LevelInfo parses this string format and can also copy these fields directly, so a key renamed
 * here must be renamed there as well.
 */
using System.Collections.Generic;

using System.Text;
using System.Linq;
using System.Globalization;

using Common.Save.JSON;

// Holds the tuning values of a level in the editor and serialises them
// to and from the level string format read by LevelInfo.
public class LevelDesigner : UnityEngine.MonoBehaviour {

	/// <summary>
	/// ToString writes this under "lvl", but neither FromString nor LevelInfo reads it, so loading
	/// a string leaves this field unchanged.
	/// </summary>
	public int LEVEL;

	/// <summary>
	/// LevelInfo.IsLocked compares this with the player's ExpManager level.
	/// </summary>
	public int UnlocksAt;
	/// <summary>
	/// LevelProgress counts medals by checking gold, then silver, then bronze, and returns the
	/// first target its best score has reached.
	/// </summary>
	public int ScoreTargetBronze;
	public int ScoreTargetSilver;
	public int ScoreTargetGold;

	/// <summary>
	/// IterationLevelTracker ends an Iteration round once the round time goes past this value.
	/// </summary>
	public float RoundTimeLimit;

	[UnityEngine.Header("Glitch Values")]
	public VariableAnimationCurve GlitchSpawnTime;
	/// <summary>
	/// Each chance goes through a two-decimal string, so finer values change on a round trip: 0.004
	/// is saved as "0.00" and read back as 0.
	/// </summary>
	public float BlankScreenSpawnChance;
	public float DivideByZeroSpawnChance;
	public float EnemyChipsSpawnChance;
	public float EnemyRGBSpawnChance;
	public float FrameRateSpawnChance;
	public float GridDestructionSpawnChance;
	public float PlayerChipsSpawnChance;
	public float PlayerRGBSpawnChance;
	public float PlayerTrailSpawnChance;
	public float ScreenGrabSpawnChance;
	public float TapToDismissSpawnChance;
	public float TimeWarpingSpawnChance;
	
	[UnityEngine.Header("Fragment Values")]
	public SpawnCurve AddFragSpawnTime;
	public SpawnCurve ChaosFragSpawnTime;
	public SpawnCurve DefragFragSpawnTime;
	public SpawnCurve DestroyFragSpawnTime;
	public SpawnCurve HaltFragSpawnTime;
	public SpawnCurve HideFragSpawnTime;
	public SpawnCurve OverclockFragSpawnTime;
	public VariableAnimationCurve FragTimeToLive;
	
	[UnityEngine.Header("Program Values")]
	public SpawnCurve BlockEnemySpawnTime;
	public SpawnCurve SearchEnemySpawnTime;
	public SpawnCurve HuntEnemySpawnTime;
	public VariableAnimationCurve EnemyTimeToLive;

	/// <summary>
	/// Each event is saved as "Type:SpawnAfter:SpawnContinuously", with SpawnAfter at one decimal,
	/// so 12.34 reads back as 12.3.
	/// </summary>
	public List<ScriptableGlitchEvent> ScriptedEvents = new List<ScriptableGlitchEvent>();

	// packs the values of this level into a JSON string
	public override string ToString () {
		JSONObject data = new JSONObject();
		
		data.Add("lvl"					, LEVEL );

		// These are added as JSON numbers, which both readers fetch with GetNumber and cast back
		// to int.
		data.Add("lvl-unlock"			, UnlocksAt );
		data.Add("sc-br"				, ScoreTargetBronze );
		data.Add("sc-si"				, ScoreTargetSilver );
		data.Add("sc-go"				, ScoreTargetGold );

		// Floats are written with two decimals and a '.' decimal point, so a chance of 0.125 is
		// saved as "0.13" on any locale.
		data.Add("time-limit"			, RoundTimeLimit.ToString("0.00", CultureInfo.InvariantCulture) );
		
		// Each curve is stored as the string its own ToString returns and is rebuilt by the
		// matching static FromString.
		data.Add("gl-time"				, GlitchSpawnTime.ToString() );
		data.Add("gl-blsc-sc"			, BlankScreenSpawnChance.ToString("0.00", CultureInfo.InvariantCulture) );
		data.Add("gl-dbz-sc"			, DivideByZeroSpawnChance.ToString("0.00", CultureInfo.InvariantCulture) );
		data.Add("gl-echip-sc"			, EnemyChipsSpawnChance.ToString("0.00", CultureInfo.InvariantCulture) );
		data.Add("gl-ergb-sc"			, EnemyRGBSpawnChance.ToString("0.00", CultureInfo.InvariantCulture) );
		data.Add("gl-fr-sc"				, FrameRateSpawnChance.ToString("0.00", CultureInfo.InvariantCulture) );
		data.Add("gl-grid-sc"			, GridDestructionSpawnChance.ToString("0.00", CultureInfo.InvariantCulture) );
		data.Add("gl-pchip-sc"			, PlayerChipsSpawnChance.ToString("0.00", CultureInfo.InvariantCulture) );
		data.Add("gl-prgb-sc"			, PlayerRGBSpawnChance.ToString("0.00", CultureInfo.InvariantCulture) );
		data.Add("gl-ptrl-sc"			, PlayerTrailSpawnChance.ToString("0.00", CultureInfo.InvariantCulture) );
		data.Add("gl-scgr-sc"			, ScreenGrabSpawnChance.ToString("0.00", CultureInfo.InvariantCulture) );
		data.Add("gl-ttd-sc"			, TapToDismissSpawnChance.ToString("0.00", CultureInfo.InvariantCulture) );
		data.Add("gl-twarp-sc"			, TimeWarpingSpawnChance.ToString("0.00", CultureInfo.InvariantCulture) );

		// With no scripted events the "gl-events" key is left out, and both readers then end with
		// an empty list.
		if ( this.ScriptedEvents.Count != 0 ) {
			string result = string.Empty;

			for (int i = 0; i < this.ScriptedEvents.Count; i++) {
				// Every event is followed by ';', so two events give "a;b;", and readers must
				// allow for the trailing separator.
				result += this.ScriptedEvents[i].ToString() + ';';
			}

			data.Add("gl-events", result);
		}
		
		data.Add("fr-ad-sc"				, AddFragSpawnTime.ToString() );
		data.Add("fr-ch-sc"				, ChaosFragSpawnTime.ToString() );
		data.Add("fr-df-sc"				, DefragFragSpawnTime.ToString() );
		data.Add("fr-de-sc"				, DestroyFragSpawnTime.ToString() );
		data.Add("fr-ha-sc"				, HaltFragSpawnTime.ToString() );
		data.Add("fr-hi-sc"				, HideFragSpawnTime.ToString() );
		data.Add("fr-ov-sc"				, OverclockFragSpawnTime.ToString() );
		data.Add("fr-ttl"				, FragTimeToLive.ToString() );
		
		data.Add("pr-bl-sc"				, BlockEnemySpawnTime.ToString() );
		data.Add("pr-se-sc"				, SearchEnemySpawnTime.ToString() );
		data.Add("pr-hu-sc"				, HuntEnemySpawnTime.ToString() );
		data.Add("pr-ttl"				, EnemyTimeToLive.ToString() );
		
		return data.ToString();
	}

	// reads the values of this level back from a serialised level string
	public void FromString ( string serialized ) {
		JSONObject data = JSONObject.Parse( serialized );

		// The unlock level, score targets and time limit are read only when "time-limit" is
		// present; otherwise their current values are kept.
		if ( data.ContainsKey("time-limit") ) {
			this.UnlocksAt				= (int)data.GetNumber("lvl-unlock");
			this.ScoreTargetBronze 		= (int)data.GetNumber("sc-br");
			this.ScoreTargetSilver 		= (int)data.GetNumber("sc-si");
			this.ScoreTargetGold 		= (int)data.GetNumber("sc-go");
			this.RoundTimeLimit 		= float.Parse( data.GetString("time-limit"), CultureInfo.InvariantCulture );
		}
		
		// Unlike the block above, every key from here on is read without a presence check.
		GlitchSpawnTime 				= VariableAnimationCurve.FromString(	data.GetString("gl-time") );
		this.BlankScreenSpawnChance 	= float.Parse( data.GetString("gl-blsc-sc"), CultureInfo.InvariantCulture );
		this.DivideByZeroSpawnChance	= float.Parse( data.GetString("gl-dbz-sc"), CultureInfo.InvariantCulture );
		this.EnemyChipsSpawnChance		= float.Parse( data.GetString("gl-echip-sc"), CultureInfo.InvariantCulture );
		this.EnemyRGBSpawnChance 		= float.Parse( data.GetString("gl-ergb-sc"), CultureInfo.InvariantCulture );
		this.FrameRateSpawnChance 		= float.Parse( data.GetString("gl-fr-sc"), CultureInfo.InvariantCulture );
		this.GridDestructionSpawnChance = float.Parse( data.GetString("gl-grid-sc"), CultureInfo.InvariantCulture );
		this.PlayerChipsSpawnChance 	= float.Parse( data.GetString("gl-pchip-sc"), CultureInfo.InvariantCulture );
		this.PlayerRGBSpawnChance 		= float.Parse( data.GetString("gl-prgb-sc"), CultureInfo.InvariantCulture );
		this.PlayerTrailSpawnChance 	= float.Parse( data.GetString("gl-ptrl-sc"), CultureInfo.InvariantCulture );
		this.ScreenGrabSpawnChance		= float.Parse( data.GetString("gl-scgr-sc"), CultureInfo.InvariantCulture );
		this.TapToDismissSpawnChance	= float.Parse( data.GetString("gl-ttd-sc"), CultureInfo.InvariantCulture );
		this.TimeWarpingSpawnChance		= float.Parse( data.GetString("gl-twarp-sc"), CultureInfo.InvariantCulture );

		// The list is cleared first, so loading replaces the events set in the inspector instead
		// of adding to them.
		ScriptedEvents.Clear();
		if ( data.ContainsKey("gl-events") ) {
			string[] glEventParts = data.GetString("gl-events").Split(';');
			// The loop stops before the last part because ToString ends every event with ';':
			// "a;b;" splits into "a", "b" and an empty string, and only the first two are parsed.
			for (int i = 0; i < glEventParts.Length - 1; i++) {
				ScriptedEvents.Add( ScriptableGlitchEvent.FromString(glEventParts[i]) );
			}
		}
		
		// The fragment curves are read back under the same keys ToString wrote them with.
		AddFragSpawnTime				= SpawnCurve.FromString( data.GetString("fr-ad-sc") );
		ChaosFragSpawnTime				= SpawnCurve.FromString( data.GetString("fr-ch-sc") );
		DefragFragSpawnTime				= SpawnCurve.FromString( data.GetString("fr-df-sc") );
		DestroyFragSpawnTime			= SpawnCurve.FromString( data.GetString("fr-de-sc") );
		HaltFragSpawnTime				= SpawnCurve.FromString( data.GetString("fr-ha-sc") );
		HideFragSpawnTime				= SpawnCurve.FromString( data.GetString("fr-hi-sc") );
		OverclockFragSpawnTime			= SpawnCurve.FromString( data.GetString("fr-ov-sc") );
		FragTimeToLive					= VariableAnimationCurve.FromString( data.GetString("fr-ttl") );
		
		BlockEnemySpawnTime				= SpawnCurve.FromString( data.GetString("pr-bl-sc") );
		SearchEnemySpawnTime			= SpawnCurve.FromString( data.GetString("pr-se-sc") );
		HuntEnemySpawnTime				= SpawnCurve.FromString( data.GetString("pr-hu-sc") );
		// Both time-to-live values use VariableAnimationCurve rather than SpawnCurve, matching how
		// ToString wrote "fr-ttl" and "pr-ttl".
		EnemyTimeToLive					= VariableAnimationCurve.FromString( data.GetString("pr-ttl") );
	}
}
