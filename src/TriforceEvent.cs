/*
 * Glitch event in which the player collects three triforce pieces that appear one at a time. Each
 * collection also calls EnemyManager.Spawn. Any despawn short of the third collection schedules
 * the next piece after delayBetweenSpawns. The third collection shows the assembled triforce and
 * pauses the game for two seconds, then awards scoreOnCompletion, kills every active enemy and
 * ends the event two seconds later, when End destroys the assembled object.
 */
using UnityEngine;
using System.Collections;

public class TriforceEvent : GlitchEvent
{
    public GameObject triforcePiecePrefab;
    private TriforcePiece triforcePiece;

    public GameObject triforceAssembledPrefab;
    private GameObject triforceAssembled;

    public float delayBetweenSpawns;
    public int scoreOnCompletion;

    private int piecesCollected;

    protected override void Awake()
    {
        Type = GlitchEventType.Triforce;
        base.Awake();
    }

    private void OnPieceDespawned(bool wasCollected) {
        
        if (wasCollected) 
        {
            piecesCollected++;
            EnemyManager.Instance.Spawn(2, 0.4F);

            // Only collected pieces count toward the three; expired ones just lead to a respawn.
            if (piecesCollected == 3) 
            {
                triforceAssembled = Instantiate(triforceAssembledPrefab);
                
                StartCoroutine(CR_Explode());
                GPGManager.UnlockAchievement("ACHIEVEMENT_ID_TRIFORCE");
                return;
            }
        }

        StartCoroutine(CR_SpawnAfter(delayBetweenSpawns));
    }

    public override bool Begin()
    {
        if (base.Begin())
        {
            piecesCollected = 0;
            TriforcePiece.OnDespawn += OnPieceDespawned;
            GameObject.Instantiate(triforcePiecePrefab);
            
            return true;
        }
        
        return false;
    }

    public override bool End()
    {
        if (base.End())
        {
            TriforcePiece.OnDespawn -= OnPieceDespawned;
            Destroy(triforceAssembled);
            return true;
        }

        return false;
    }

    private IEnumerator CR_SpawnAfter(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        GameObject.Instantiate(triforcePiecePrefab);
    }

    private IEnumerator CR_Explode()
    {
        GameManager.Instance.Pause();
        yield return new WaitForSeconds(2);
        GameManager.Instance.Resume();

        GameManager.Instance.AddScore(scoreOnCompletion, transform.position);
        // Iterates from the end, since killing an enemy may remove it from ActiveEnemies.
        for (int i = EnemyManager.Instance.ActiveEnemies.Count - 1; i >= 0; i--)
            EnemyManager.Instance.ActiveEnemies[i].Kill();
        yield return new WaitForSeconds(2);

        End();
    }
}
