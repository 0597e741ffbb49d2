/*
 * Shows the player's trail effect from Begin until End, which Update calls once more than duration
 * seconds have passed since the latest Begin.
 */
using UnityEngine;
using System;

public class PlayerTrailGlitch : Glitch {
    [SerializeField]
    private float duration;

    private float lifetime;

    protected override void Awake() {
        Type = GlitchType.PlayerTrail;
        base.Awake();
    }

    private void Update() {
        lifetime += Time.deltaTime;
        if (lifetime > duration) {
            End();
        }
    }

    public override void Begin() {
        base.Begin();
        lifetime = 0f;
        GameManager.Instance.Player.OnTrailGlitch(true);
    }

    public override void End() {
        GameManager.Instance.Player.OnTrailGlitch(false);
        base.End();
    }
}
