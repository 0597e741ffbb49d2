/*
 * Runs a timed glitch event. Begin resets its timer, sets the static IsActive flag and spawns a
 * Block enemy. Once Update counts past duration, it unlocks an achievement through GPGManager and
 * ends, which clears the flag.
 */
using UnityEngine;

public class ElectrodeEvent : GlitchEvent {
	public static bool IsActive { get; private set; }

	[SerializeField] private float duration;
	private float lifetime = 0;

	protected override void Awake () {
		Type = GlitchEventType.Pokemon;
		base.Awake();
	}

	private void Update () {
		lifetime += Time.deltaTime;
		if (lifetime > duration) {
			GPGManager.UnlockAchievement("ACHIEVEMENT_ID_PLACEHOLDER_1");
			End();
		}
	}

	public override bool Begin () {
		if (base.Begin()) {
			lifetime = 0;
			IsActive = true;
			EnemyManager.Instance.Spawn(EnemyType.Block);
			return true;
		} else {
			return false;
		}
	}

	public override bool End () {
		if (base.End()) {
			IsActive = false;
			return true;
		} else {
			return false;
		}
	}
}
