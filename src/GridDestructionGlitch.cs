/*
 * Closes 2 to 6 random world connections, more at higher corruption, passing duration to each
 * close; it also shakes the camera and plays a sound, and End reopens every connection.
 */
using UnityEngine;

/// <summary>
/// Closes off connections around one node
/// </summary>
public class GridDestructionGlitch : Glitch {
    [SerializeField]
    private float duration; // Should be the same as BackgroundManager's "GridDestruction" duration

    private const int MIN_CONNECTIONS = 2;
    private const int MAX_CONNECTIONS = 6;

    protected override void Awake() {
        Type = GlitchType.GridDestruction;
        base.Awake();
    }

    public override void Begin() {
        // Lerp clamps Corruption to 0 to 1 and the cast truncates: 0.5 gives 4, 0.9 gives 5.6 and
        // so 5, and 6 comes only at full corruption.
        int connectionCount = (int)Mathf.Lerp(MIN_CONNECTIONS, MAX_CONNECTIONS, GameManager.Instance.Corruption);
        for (int i = 0; i < connectionCount; i++) {
            WorldManager.Instance.CloseRandomConnection(duration);
        }
        CameraManager.Instance.Shake(0.15f, true);
        XAudioEngine.Instance.Play("sfx/world/world_glitch_gridDestruction");
        base.Begin();
    }

    public override void End() {
        WorldManager.Instance.OpenAllConnections();
        base.End();
    }
}
