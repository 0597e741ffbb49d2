/*
 * Add fragment: sets its type before the base Awake and, when the base despawn succeeds, plays a
 * collect sound driven by the game multiplier if the player took it, or the generic despawn sound
 * otherwise.
 */
using UnityEngine;

public class FragAdd : Fragment
{
    protected override void Awake()
    {
        Type = FragmentType.Add;

        base.Awake();
    }

    public override bool Despawn(bool fromPlayer)
    {
        if (base.Despawn(fromPlayer))
        {
            // SFX - put specific sounds here
            if (fromPlayer)
                XAudioEngine.Instance.Play("sfx/frag/frag_add_collect", "Multiplier", (float)GameManager.Instance.Multiplier);
            else
                XAudioEngine.Instance.Play("sfx/frag/frag_despawn");

            return true;
        }
        return false;
    }
}
