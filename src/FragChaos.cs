/*
 * Chaos fragment: collecting it inverts the player's controls, triggers a glitch, adds 0.1
 * corruption, animates the background and shakes the camera, and its spawn point is chosen beside
 * a random enemy. It reuses the destroy-collect sound.
 */
using System.Collections.Generic;
using UnityEngine;

public class FragChaos : Fragment
{
    protected override void Awake()
    {
        Type = FragmentType.Chaos;

        base.Awake();
    }

    public override bool Despawn(bool fromPlayer)
    {
        if (base.Despawn(fromPlayer))
        {
            // SFX - put specific sounds here
            if (fromPlayer)
                XAudioEngine.Instance.Play("sfx/frag/frag_destroy_collect", "Multiplier", (float)GameManager.Instance.Multiplier);
            else
                XAudioEngine.Instance.Play("sfx/frag/frag_despawn");

            return true;
        }
        return false;
    }

    public override void Collect()
    {
        GameManager.Instance.Player.InvertControls();
        GlitchManager.Instance.TriggerGlitch();
        GameManager.Instance.EditCorruption(0.1f);
        UIManager.Instance.InGame.Corruption.OnChaosFragCollect();
        BackgroundManager.Instance.AnimateBackground(BackgroundAnimation.ChaosFragment, true, true);
        CameraManager.Instance.Shake(0.5f, true);

        // Despawns directly as collected instead of going through base.Collect.
        Despawn(true);
    }

    public static Point2D GetSpawnPosition(List<Point2D> openNodes, List<Point2D> enemyPositions)
    {
        if (enemyPositions.Count > 0)
        {
            float bestDistance = float.MaxValue;
            // One enemy is picked at random and the open node nearest it wins; on equal distances
            // the earlier node stays. openNodes must be non-empty, which SmartGridPosition ensures
            // before calling.
            var target = enemyPositions[Random.Range(0, enemyPositions.Count)];
            int index = 0;

            for (int i = 0; i < openNodes.Count; i++)
            {
                float dist = (target - openNodes[i]).magnitude;

                if (dist < bestDistance)
                {
                    bestDistance = dist;
                    index = i;
                }
            }
            return openNodes[index];
        }
        else
            return openNodes[Random.Range(0, openNodes.Count)];
    }
}
