/*
 * Switches the player's RGB effect on at Begin and off at End; Update ends it once lifetime, reset
 * in Begin, exceeds duration seconds.
 */
using UnityEngine;

public class PlayerRGBGlitch : Glitch {
    [SerializeField]
    private float duration;

    private float lifetime;
    
    
    protected override void Awake() {
        Type = GlitchType.PlayerRGB;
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
        GameManager.Instance.Player.OnRGBGlitch(true);
    }

    public override void End() {
        GameManager.Instance.Player.OnRGBGlitch(false);

        base.End();
    }
}
