using UnityEngine;
using System.Collections;

// Tracks a round played in the 'Iteration' game mode: time limit, medal
// score targets and scripted glitch events of the current level
public class IterationLevelTracker : MonoBehaviour {

	// our private vars, see Init() to see these being
	// initialised...
	private float maxRoundTime;
	private int scoreTargetBronze;
	private int scoreTargetSilver;
	private int scoreTargetGold;
	private int bestScore;
	private GlitchEventType? continuallySpawnedEvent;
	private bool passedBronzeScore;
	private bool passedSilverScore;
	private bool passedGoldScore;

	// events that are triggered once the round time passes their spawn time,
	// each is removed from the list after it has been triggered
	private System.Collections.Generic.List<ScriptableGlitchEvent> scriptedEvents = new System.Collections.Generic.List<ScriptableGlitchEvent>();

	// Adds a start function to our GameManagers OnBeginGame delegate
	void Awake () {
		// Subscribed in Awake rather than OnEnable, so the tracker still hears OnBeginGame while
		// disabled and can switch itself on for an Iteration round.
		GameManager.OnBeginGame += this.OnBeginGame;
	}

	// hooks functions to various delegates, see function names to understand
	// what they're used for
	void OnEnable () {
		GameManager.OnScoreChanged			+= OnScoreChanged;
		GameManager.OnGameOver				+= OnGameOver;
		GlitchEvent.OnEnd 					+= OnGlitchEventEnded;
	}

	// ends the game once the round time passes the level's time limit, and
	// triggers scripted events whose spawn time has passed
	void Update() {
		// Strictly greater, so a round with a limit of 60 ends on the first frame past 60 seconds,
		// not at exactly 60.
		if (GameManager.Instance.Metrics.RoundTime > maxRoundTime) {
			GameManager.Instance.GameOver(true);
			// Turning the component off stops this check from calling GameOver again on later
			// frames.
			enabled = false;
		}

		for (int i = 0; i < scriptedEvents.Count; i++) {

			// An event with a SpawnAfter of 10 fires on the first frame where the round time
			// passes 10 seconds, and fires only once.
			if (GameManager.Instance.Metrics.RoundTime > scriptedEvents[i].SpawnAfter) {
				GlitchManager.Instance.TriggerEvent(scriptedEvents[i].Type);

				if (scriptedEvents[i].SpawnContinuously) {
					// Only one event can be continuous; a later continuous event replaces the
					// earlier one.
					continuallySpawnedEvent = scriptedEvents[i].Type;
				}

				// Removing while counting up shifts the next item into index i, so that item is
				// skipped until the next frame.
				scriptedEvents.Remove(scriptedEvents[i]);
			}
		}
	}
	
	// Removes all Delegates that were added in OnEnable
	void OnDisable () {
		GameManager.OnGameOver			-= OnGameOver;
		GameManager.OnScoreChanged		-= OnScoreChanged;
		GlitchEvent.OnEnd				-= OnGlitchEventEnded;
	}

	// Removes the delegate that was added in Awake
	void OnDestroy () {
		GameManager.OnBeginGame -= this.OnBeginGame;
	}

	private void OnBeginGame () {

		// check to see if the current GameMode is 'Iteration', if true
		// then allow this component to carry out its logic
		if ( GameManager.Instance.CurrentRound.GameMode == GameMode.Iteration ) {
			this.enabled = true;
			// The round's level number is used directly as an index into the saved levels, so the
			// two must line up.
			Init( Core.Instance.SaveManager.Levels[ (int)GameManager.Instance.CurrentRound.LevelNumber ] );

		} else {

			// otherwise disable
			this.enabled = false;
		}
	}

	// stop the coroutines of this component and turn it off
	private void OnGameOver () {
		StopAllCoroutines();
		this.enabled = false;
	}

	// Used to determine/gauge score threshholds
	private void OnScoreChanged ( int score ) {
		// After gold, the target follows the player's score once it passes the saved best score.
		if (passedGoldScore && score > bestScore) {
			UIManager.Instance.InGame.Score.UpdateTargetScore(score);
		} else if (!passedGoldScore && score > scoreTargetGold) {
			// Gold shows the higher of score and best score as the new target, because no medal is
			// left to aim for.
			UIManager.Instance.InGame.Score.UpdateTargetScore(Mathf.Max(score, bestScore));
			UIManager.Instance.InGame.MessageBox.Show("GOLD MEDAL AWARDED", MessageBoxType.Notification);
			XAudioEngine.Instance.Play("sfx/ui/ui_newHighscore");
			passedGoldScore = true;
		} else if (!passedSilverScore && score > scoreTargetSilver) {
			// Each branch sets the next medal's score as the target, so only one medal is awarded
			// per score change.
			UIManager.Instance.InGame.Score.UpdateTargetScore(scoreTargetGold);
			UIManager.Instance.InGame.MessageBox.Show("SILVER MEDAL AWARDED", MessageBoxType.Notification);
			XAudioEngine.Instance.Play("sfx/ui/ui_newHighscore");
			// A score that jumps past bronze and silver at once leaves bronze behind with silver.
			passedSilverScore = passedBronzeScore = true;
		} else if (!passedBronzeScore && score > scoreTargetBronze) {
			UIManager.Instance.InGame.Score.UpdateTargetScore(scoreTargetSilver);
			UIManager.Instance.InGame.MessageBox.Show("BRONZE MEDAL AWARDED", MessageBoxType.Notification);
			XAudioEngine.Instance.Play("sfx/ui/ui_newHighscore");
			passedBronzeScore = true;
		}

		// i.e. once we pass a medal's score, set up the next score target to aim for
	}

	// respawns the event that was marked to spawn continuously once it ends
	private void OnGlitchEventEnded ( GlitchEventType type ) {
		// Only the event marked as continuous is respawned; other events that end are ignored.
		if (continuallySpawnedEvent == type) {
			StartCoroutine(CR_RespawnEvent(type));
		}
	}

	// this does the usual - init's all our variables that we want to use for
	// this level, based upon the level's info and progress
	private void Init( LevelContainer level ) {
		maxRoundTime = level.Info.RoundTimeLimit;

		scoreTargetBronze = level.Info.ScoreTargetBronze;
		scoreTargetSilver = level.Info.ScoreTargetSilver;
		scoreTargetGold = level.Info.ScoreTargetGold;

		// Clearing first keeps events left over from an earlier round out of this one.
		scriptedEvents.Clear();
		scriptedEvents.AddRange(level.Info.ScriptedEvents);

		// Resetting here stops a continuous event from a previous level from respawning in this
		// one.
		continuallySpawnedEvent = null;

		bestScore = level.Progress.BestScore;

		// Medals already earned in saved progress count as passed, so they are not announced
		// again.
		passedBronzeScore = (bestScore >= scoreTargetBronze);
		passedSilverScore = (bestScore >= scoreTargetSilver);
		passedGoldScore = (bestScore >= scoreTargetGold);
	}

	// triggers the given event again after a short delay
	private IEnumerator CR_RespawnEvent ( GlitchEventType type ) {
		// Every respawn waits 5 seconds after the event ends.
		yield return new WaitForSeconds(5f);
		GlitchManager.Instance.TriggerEvent(type);
	}
}
