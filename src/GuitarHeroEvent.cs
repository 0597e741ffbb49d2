/*
 * Runs a note-catching event. Begin spawns timed sequences of falling note prefabs on coroutines,
 * playing all three sequences in Iteration mode and one random sequence otherwise, then ends once
 * every spawned note has despawned. Notes report through GuitarHeroNote.OnDespawn. A caught note
 * extends the streak, which raises its score, and the fifth catch in a row turns on star power
 * with a multiplier bonus of 8. A missed note resets both. End stops spawning and clears star
 * power, which notes read through IsStarPowerEnabled and OnStarPower.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GuitarHeroEvent : GlitchEvent {
	/// <summary>
	/// Empty default handler, so it can be called without a null check.
	/// </summary>
	public static System.Action<bool> OnStarPower = a => {};

    public static bool IsStarPowerEnabled { get; private set; }

	/// <summary>
	/// Five prefabs indexed 0 to 4; the sequences below choose notes by these indexes.
	/// </summary>
	public GameObject[] notePrefabs = new GameObject[5];
	public int NoteScoreValue;

	/// <summary>
	/// Notes spawned and not yet despawned; the spawning coroutines wait for this list to empty
	/// before ending.
	/// </summary>
	private List<GameObject> activeNotes = new List<GameObject>();
	private int streak = 0;

	protected override void Awake () {
		Type = GlitchEventType.GuitarHero;
		base.Awake();
	}

	private void OnNoteDespawned (GuitarHeroNote note, bool wasCollected) {
		if (wasCollected) {
			streak++;
			// Integer division raises the bonus every second note. With NoteScoreValue 10, a
			// streak of 1 gives 10, streaks of 2 and 3 give 20, and a streak of 4 gives 30.
			int scoreValue = NoteScoreValue * (1 + (streak / 2));
			GameManager.Instance.AddScore(scoreValue, note.transform.position);
			// The fifth consecutive catch turns star power on once; it stays on until a miss or
			// End.
			if (!IsStarPowerEnabled && streak > 4) {
				IsStarPowerEnabled = true;
				GuitarHeroEvent.OnStarPower(true);
				GameManager.Instance.AddToMultiplier(8);
                GPGManager.UnlockAchievement("ACHIEVEMENT_ID_PLACEHOLDER_2");
			}
		} else {
			// A miss ends the streak and star power, raising OnStarPower(false) even when star
			// power was already off.
			streak = 0;
			IsStarPowerEnabled = false;
            GuitarHeroEvent.OnStarPower(false);
		}
		// Caught and missed notes both leave the list here, so the waiting loops can finish while
		// a caught note is still animating.
		activeNotes.Remove(note.gameObject);
	}

	public override bool Begin () {
		// base.Begin returns false while already active, so no second set of coroutines starts.
		if (base.Begin()) {
			streak = 0;
			// Clears leftover state from any earlier run.
			activeNotes.Clear();
			IsStarPowerEnabled = false;
			GuitarHeroNote.OnDespawn += OnNoteDespawned;
			if (GameManager.Instance.CurrentRound.GameMode == GameMode.Iteration) {
				StartCoroutine(CR_SpawnAllNotes());
			} else {
				StartCoroutine(CR_SpawnSomeNotes());
			}
            return true;
		} else {
			return false;
		}
	}

    public override bool End () {
        if (base.End()) {
            // Stops both spawning and waiting coroutines, so an early end from game over or exit
            // spawns no further notes.
            StopAllCoroutines();
            GuitarHeroNote.OnDespawn -= OnNoteDespawned;
            // Star power lasts only as long as the event.
            if (IsStarPowerEnabled) {
                IsStarPowerEnabled = false;
                GuitarHeroEvent.OnStarPower(false);
            }
            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// Plays the three sequences back to back, since yielding on each StartCoroutine waits for that
    /// sequence to finish. It then waits frame by frame until every note is gone and ends the
    /// event.
    /// </summary>
    private IEnumerator CR_SpawnAllNotes () {
        yield return StartCoroutine(CR_SpawnNotes_1());
		yield return StartCoroutine(CR_SpawnNotes_2());
		yield return StartCoroutine(CR_SpawnNotes_3());
		while (activeNotes.Count > 0) {
			yield return null;
		}
		End();
    }

    private IEnumerator CR_SpawnSomeNotes () {
        // Integer Random.Range excludes 3, so sequence is 0, 1 or 2.
        int sequence = UnityEngine.Random.Range(0, 3);
        switch (sequence) {
            case 0:
                yield return StartCoroutine(CR_SpawnNotes_1());
                break;
            case 1:
                yield return StartCoroutine(CR_SpawnNotes_2());
                break;
            case 2:
                yield return StartCoroutine(CR_SpawnNotes_3());
                break;
        }
        while (activeNotes.Count > 0) {
            yield return null;
        }
        End();
    }

    /// <summary>
    /// Spawns 12 notes with waits totalling 4.0 s of unpaused time (0.3 + 0.3 + 0.3 + 0.25 + 0.6 +
    /// 0.25 + 0.8 + 0.3 + 0.3 + 0.3 + 0.3); the last note has no trailing wait.
    /// </summary>
    private IEnumerator CR_SpawnNotes_1 () {
        activeNotes.Add(Instantiate(notePrefabs[0]));
        yield return StartCoroutine(CR_DelayAndWaitForResume(0.3f));
        activeNotes.Add(Instantiate(notePrefabs[1]));
        yield return StartCoroutine(CR_DelayAndWaitForResume(0.3f));
        activeNotes.Add(Instantiate(notePrefabs[2]));
        yield return StartCoroutine(CR_DelayAndWaitForResume(0.3f));
        activeNotes.Add(Instantiate(notePrefabs[1]));
        yield return StartCoroutine(CR_DelayAndWaitForResume(0.25f));
        activeNotes.Add(Instantiate(notePrefabs[3]));
        yield return StartCoroutine(CR_DelayAndWaitForResume(0.6f));
        activeNotes.Add(Instantiate(notePrefabs[1]));
        yield return StartCoroutine(CR_DelayAndWaitForResume(0.25f));
        activeNotes.Add(Instantiate(notePrefabs[4]));
        yield return StartCoroutine(CR_DelayAndWaitForResume(0.8f));
        activeNotes.Add(Instantiate(notePrefabs[4]));
        yield return StartCoroutine(CR_DelayAndWaitForResume(0.3f));
        activeNotes.Add(Instantiate(notePrefabs[3]));
        yield return StartCoroutine(CR_DelayAndWaitForResume(0.3f));
        activeNotes.Add(Instantiate(notePrefabs[2]));
        yield return StartCoroutine(CR_DelayAndWaitForResume(0.3f));
        activeNotes.Add(Instantiate(notePrefabs[1]));
        yield return StartCoroutine(CR_DelayAndWaitForResume(0.3f));
        activeNotes.Add(Instantiate(notePrefabs[0]));
    }

	/// <summary>
	/// Spawns 12 notes with waits totalling 3.65 s of unpaused time.
	/// </summary>
	private IEnumerator CR_SpawnNotes_2 () {
        activeNotes.Add(Instantiate(notePrefabs[2]));
        yield return StartCoroutine(CR_DelayAndWaitForResume(0.7f));
        activeNotes.Add(Instantiate(notePrefabs[1]));
        yield return StartCoroutine(CR_DelayAndWaitForResume(0.25f));
        activeNotes.Add(Instantiate(notePrefabs[0]));
        yield return StartCoroutine(CR_DelayAndWaitForResume(0.25f));
        activeNotes.Add(Instantiate(notePrefabs[2]));
        yield return StartCoroutine(CR_DelayAndWaitForResume(0.25f));
        activeNotes.Add(Instantiate(notePrefabs[1]));
        yield return StartCoroutine(CR_DelayAndWaitForResume(0.25f));
        activeNotes.Add(Instantiate(notePrefabs[0]));
        yield return StartCoroutine(CR_DelayAndWaitForResume(0.25f));
        activeNotes.Add(Instantiate(notePrefabs[1]));
        yield return StartCoroutine(CR_DelayAndWaitForResume(0.7f));
        activeNotes.Add(Instantiate(notePrefabs[3]));
        yield return StartCoroutine(CR_DelayAndWaitForResume(0.15f));
        activeNotes.Add(Instantiate(notePrefabs[2]));
        yield return StartCoroutine(CR_DelayAndWaitForResume(0.25f));
        activeNotes.Add(Instantiate(notePrefabs[1]));
        yield return StartCoroutine(CR_DelayAndWaitForResume(0.35f));
        activeNotes.Add(Instantiate(notePrefabs[0]));
        yield return StartCoroutine(CR_DelayAndWaitForResume(0.25f));
        activeNotes.Add(Instantiate(notePrefabs[4]));
	}

	/// <summary>
	/// Spawns 10 notes with waits totalling 4.1 s of unpaused time.
	/// </summary>
	private IEnumerator CR_SpawnNotes_3 () {
		activeNotes.Add(Instantiate(notePrefabs[0]));
		yield return StartCoroutine(CR_DelayAndWaitForResume(0.7f));
		activeNotes.Add(Instantiate(notePrefabs[4]));
		yield return StartCoroutine(CR_DelayAndWaitForResume(0.4f));
		activeNotes.Add(Instantiate(notePrefabs[3]));
		yield return StartCoroutine(CR_DelayAndWaitForResume(0.3f));
		activeNotes.Add(Instantiate(notePrefabs[2]));
		yield return StartCoroutine(CR_DelayAndWaitForResume(0.3f));
		activeNotes.Add(Instantiate(notePrefabs[1]));
		yield return StartCoroutine(CR_DelayAndWaitForResume(0.7f));
		activeNotes.Add(Instantiate(notePrefabs[4]));
		yield return StartCoroutine(CR_DelayAndWaitForResume(0.5f));
		activeNotes.Add(Instantiate(notePrefabs[0]));
		yield return StartCoroutine(CR_DelayAndWaitForResume(0.4f));
		activeNotes.Add(Instantiate(notePrefabs[1]));
		yield return StartCoroutine(CR_DelayAndWaitForResume(0.5f));
		activeNotes.Add(Instantiate(notePrefabs[2]));
		yield return StartCoroutine(CR_DelayAndWaitForResume(0.3f));
		activeNotes.Add(Instantiate(notePrefabs[2]));
	}

    /// <summary>
    /// After the delay, it holds frame by frame while GameManager reports a pause, so no note
    /// spawns during one.
    /// </summary>
    private IEnumerator CR_DelayAndWaitForResume (float delay) {
        yield return new WaitForSeconds(delay);
        while (GameManager.Instance.IsPaused) {
            yield return null;
        }
    }
}
