/*
 * Turns the player's chippy effect on at Begin and off at End; Update calls End once more than
 * duration seconds have passed since the latest Begin.
 */
using UnityEngine;

public class PlayerChipsGlitch : Glitch {
    [SerializeField]
	private float duration;

	private float lifetime;

    protected override void Awake() {
        Type = GlitchType.PlayerChips;
        base.Awake();
    }

	private void Update () {
		lifetime += Time.deltaTime;
		if(lifetime > duration) {
			End ();
		}
	}
		
	public override void Begin() {
        base.Begin();
        GameManager.Instance.Player.OnChippyGlitch(true);
        lifetime = 0f;
	}

	public override void End() {
        GameManager.Instance.Player.OnChippyGlitch(false);
        base.End();
	}
}
