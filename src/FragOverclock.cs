/*
 * Overclock fragment: unlike the other fragments here it runs the base collect first and only then
 * activates the player's overclock; despawning plays the overclock collect sound or the generic
 * despawn sound.
 */
using UnityEngine;

public class FragOverclock : Fragment
{
    protected override void Awake()
    {
        Type = FragmentType.Overclock;

        base.Awake();
    }

    public override bool Despawn(bool fromPlayer)
    {
        if (base.Despawn(fromPlayer))
        {
            // SFX - put specific sounds here
            if (fromPlayer)
                XAudioEngine.Instance.Play("sfx/frag/frag_overclock_collect", "Multiplier", (float)GameManager.Instance.Multiplier);
            else
                XAudioEngine.Instance.Play("sfx/frag/frag_despawn");

            return true;
        }

        return false;
    }

    public override void Collect()
    {
        base.Collect();
        GameManager.Instance.Player.ActivateOverclock();
    }
}
