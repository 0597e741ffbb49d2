/*
 * Hide fragment: collecting it activates the player's hide state before the base collect, and a
 * successful despawn plays the hide collect sound when the player took it or the generic despawn
 * sound otherwise.
 */
using UnityEngine;

public class FragHide : Fragment
{
    protected override void Awake()
    {
        Type = FragmentType.Hide;

        base.Awake();
    }

    public override bool Despawn(bool fromPlayer)
    {
        if (base.Despawn(fromPlayer))
        {
            // SFX - put specific sounds here
            if (fromPlayer)
                XAudioEngine.Instance.Play("sfx/frag/frag_hide_collect", "Multiplier", (float)GameManager.Instance.Multiplier);
            else
                XAudioEngine.Instance.Play("sfx/frag/frag_despawn");

            return true;
        }

        return false;
    }

    public override void Collect()
    {
        GameManager.Instance.Player.ActivateHide();
        base.Collect();
    }
}
