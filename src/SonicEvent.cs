/*
 * Glitch event in which the player collects rings that appear one at a time. Begin resets the
 * count, listens for ring despawns and spawns the first ring. Each despawn that does not reach the
 * goal schedules the next ring after the difficulty's fragment spawn time. Reaching ringsRequired
 * collected rings calls GottaGoFast, unlocks an achievement and spawns no further rings.
 */
using UnityEngine;
using System.Collections;

public class SonicEvent : GlitchEvent
{
    [SerializeField]
    private GameObject sonicRingPrefab;
    [SerializeField]
    private int ringsRequired;

    private int ringsCollected;

    protected override void Awake()
    {
        Type = GlitchEventType.Sonic;
        base.Awake();
    }

    private void OnRingDespawn(bool wasCollected)
    {
        if (wasCollected)
        {
            ringsCollected++;
            // Missed rings don't count, and the equality check fires the reward once. With
            // ringsRequired 5, the fifth collected ring triggers it.
            if (ringsCollected == ringsRequired)
            {
                GameManager.Instance.Player.GottaGoFast();
                GPGManager.UnlockAchievement("ACHIEVEMENT_ID_SONIC");
                return;
            }
        }

        StartCoroutine(CR_SpawnRing(GameManager.Instance.Difficulty.GetFloatValue(GameManager.Instance.Difficulty.AddFragSpawnTime)));
    }

    public override bool Begin()
    {
        if (base.Begin())
        {
            ringsCollected = 0;
            SonicRing.OnDespawn += OnRingDespawn;
            GameObject.Instantiate(sonicRingPrefab);
            return true;
        }

        return false;
    }

    public override bool End()
    {
        if (base.End())
        {
            SonicRing.OnDespawn -= OnRingDespawn;
            return true;
        }

        return false;
    }

    private IEnumerator CR_SpawnRing(float afterSeconds)
    {
        yield return new WaitForSeconds(afterSeconds);
        GameObject.Instantiate(sonicRingPrefab);
    }
}
