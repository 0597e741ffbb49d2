/*
 * Pauses the game and turns on the player's time-warping effect at Begin, then resumes and turns
 * it off at End, which Update calls after duration seconds.
 */
using UnityEngine;

public class TimeWarpingGlitch : Glitch {
    [SerializeField]
    private float duration;

    private float lifetime;               


    protected override void Awake() {
        Type = GlitchType.TimeWarping;
        base.Awake();
    }

    private void Update() {
        lifetime += Time.deltaTime;
        if (lifetime > duration) {
            End();
        }
    }

    /// <summary>
    /// Empty overrides, so this glitch does none of Glitch's own OnPause or OnResume work,
    /// including around the pause it requests in Begin.
    /// </summary>
    protected override void OnPause() {

    }

    protected override void OnResume() {

    }

    public override void Begin() {
        base.Begin();
        lifetime = 0f;

        GameManager.Instance.Pause();
        GameManager.Instance.Player.OnTimeWarpingGlitch(true);
    }

    public override void End() {
        GameManager.Instance.Resume();
        GameManager.Instance.Player.OnTimeWarpingGlitch(false);

        base.End();
    }
}
