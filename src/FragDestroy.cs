/*
 * Destroy fragment: collecting it kills nearby enemies, shakes the camera and drops the audio
 * pitch before the base collect, and like the chaos fragment it spawns at the open node closest to
 * a randomly chosen enemy.
 */
using System.Collections.Generic;
using UnityEngine;

public class FragDestroy : Fragment
{
    protected override void Awake()
    {
        Type = FragmentType.Destroy;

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
        Explode();
        CameraManager.Instance.Shake(0.9f, true);
        BackgroundManager.Instance.AnimateBackground(BackgroundAnimation.DestroyFragment, true, true);
        XAudioEngine.Instance.FXPitchDrop(-1.5F, 0.8f, true);
        base.Collect();
    }

    private void Explode()
    {
        // Walking backward keeps the indexes of unvisited enemies valid should Kill take an entry
        // out of ActiveEnemies.
        for (int i = EnemyManager.Instance.ActiveEnemies.Count - 1; i >= 0; i--)
        {
            // Both offsets must be under 3 cells, so the blast covers a 5 by 5 square centred on
            // the fragment: an enemy at dx 2, dy -2 dies, one at dx 3 does not.
            if (Mathf.Abs(EnemyManager.Instance.ActiveEnemies[i].GridPosition.x - GridPosition.x) < 3)
            {
                if (Mathf.Abs(EnemyManager.Instance.ActiveEnemies[i].GridPosition.y - GridPosition.y) < 3)
                {
                    EnemyManager.Instance.ActiveEnemies[i].Kill();
                }
            }
        }
    }

    public static Point2D GetSpawnPosition(List<Point2D> openNodes, List<Point2D> enemyPositions)
    {
        if (enemyPositions.Count > 0)
        {
            float bestDistance = float.MaxValue;
            // Same choice as FragChaos.GetSpawnPosition: the open node nearest a random enemy,
            // else a random open node.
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
