/*
 * Puts the RGB effect on one random active enemy for duration seconds. Begin first clears any
 * previous target, and with no active enemies it ends at once. End removes the effect before the
 * base end runs.
 */
using UnityEngine;

public class EnemyRGBGlitch : Glitch {
	[SerializeField] private float duration;
	private float lifetime = 0;
	private Enemy target;

	protected override void Awake () {
		Type = GlitchType.EnemyRGB;
		base.Awake();
	}

	private void Update () {
		lifetime += Time.deltaTime;
		if (lifetime > duration) {
			End();
		}
	}

	public override void Begin () {
		base.Begin();
		if (target != null) {
			target.OnRGBGlitch(false);
		}
		if (EnemyManager.Instance.ActiveEnemies.Count > 0) {
			// Random.Range with ints excludes the upper bound, so every index is valid.
			target = EnemyManager.Instance.ActiveEnemies[Random.Range(0, EnemyManager.Instance.ActiveEnemies.Count)];
			target.OnRGBGlitch(true);
			lifetime = 0;
		} else {
			End();
		}
	}

	public override void End () {
		if (target != null) {
			target.OnRGBGlitch(false);
			target = null;
		}
		base.End();
	}
}
