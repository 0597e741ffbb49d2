/*
 * Halt fragment: collecting it activates the player's halt, plays FragManager's shared halt effect
 * and animates the background, then runs the base collect; despawning picks the halt collect sound
 * if the player took it or the generic despawn sound otherwise.
 */
using UnityEngine;

public class FragHalt : Fragment
{
    protected override void Awake()
    {
        Type = FragmentType.Halt;

        base.Awake();
    }

    public override bool Despawn(bool fromPlayer)
    {
        if (base.Despawn(fromPlayer))
        {
            // SFX - put specific sounds here
            if (fromPlayer)
                XAudioEngine.Instance.Play("sfx/frag/frag_halt_collect", "Multiplier", (float)GameManager.Instance.Multiplier);
            else
                XAudioEngine.Instance.Play("sfx/frag/frag_despawn");

            return true;
        }
        return false;
    }

    public override void Collect()
    {
        GameManager.Instance.Player.ActivateHalt();
        FragManager.Instance.haltEffect.Play(5f);
        BackgroundManager.Instance.AnimateBackground(BackgroundAnimation.HaltFragment, true, true);

        base.Collect();
    }
}
