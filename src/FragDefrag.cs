/*
 * Defrag fragment: collecting it asks GameManager to defrag, plays FragManager's shared defrag
 * effect, animates the background and updates the corruption display before the base collect runs;
 * a successful despawn plays the defrag collect sound when the player took it or the generic
 * despawn sound otherwise.
 */
using UnityEngine;

public class FragDefrag : Fragment
{
    protected override void Awake()
    {
        Type = FragmentType.Defrag;

        base.Awake();
    }

    public override bool Despawn(bool fromPlayer)
    {
        if (base.Despawn(fromPlayer))
        {
            // SFX - put specific sounds here
            if (fromPlayer)
                XAudioEngine.Instance.Play("sfx/frag/frag_defrag_collect", "Multiplier", (float)GameManager.Instance.Multiplier);
            else
                XAudioEngine.Instance.Play("sfx/frag/frag_despawn");
            return true;
        }
        return false;
    }

    public override void Collect()
    {
        GameManager.Instance.Defrag();
        FragManager.Instance.defragEffect.Play(3f);
        BackgroundManager.Instance.AnimateBackground(BackgroundAnimation.DefragFragment, true, true);
        UIManager.Instance.InGame.Corruption.OnDefragFragCollect();

        base.Collect();
    }
}
