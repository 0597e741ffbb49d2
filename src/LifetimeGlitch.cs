/*
 * Glitch that ends itself once more than duration seconds have passed since its latest Begin,
 * counted frame by frame in an overridable Update.
 */
using UnityEngine;

public class LifetimeGlitch : Glitch {
    [SerializeField]
    private float duration;

    private float lifetime;

    protected virtual void Update() {
        lifetime += Time.deltaTime;
        if (lifetime > duration) {
            End();
        }
    }

    public override void Begin() {
        base.Begin();
        lifetime = 0f;
    }

    public override void End() {
        base.End();
    }
}
