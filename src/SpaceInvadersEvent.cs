/*
 * Glitch event that builds a three-by-two invader formation in rows 8 and 7 and marches it
 * sideways across the grid. Begin resets the list and direction, listens for invader despawns and
 * starts the spawn sequence. Each spawn first lights its cell as a warning, and movement starts
 * only after the last invader appears. The march moves one cell sideways, or drops one row and
 * reverses at an edge. Once every invader is gone it unlocks an achievement and ends the event,
 * and End destroys any survivors.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SpaceInvadersEvent : GlitchEvent
{
    private const float DELAY_BETWEEN_SPAWNS = 0.25f;

    public GameObject invaderPrefab;

    private Vector3 nodeSize;
    private List<Invader> invaders = new List<Invader>();
    private Vector2 movementDirection = Vector2.right;

    protected override void Awake()
    {
        Type = GlitchEventType.SpaceInvaders;
        base.Awake();
    }

    private void Start()
    {
        // One grid step as a world offset, measured between cells (0,0) and (1,1), so x is a
        // column width and y a row height.
        nodeSize = WorldManager.Instance.GridToPosition(1, 1) - WorldManager.Instance.GridToPosition(0, 0);
    }

    private void OnInvaderDespawn(Invader invader)
    {
        // Despawned invaders leave the list, which both shortens the step wait and ends the march
        // when the list is empty.
        invaders.Remove(invader);
    }

    public override bool Begin()
    {
        if (base.Begin())
        {
            invaders.Clear();
            movementDirection = Vector2.right;
            StartCoroutine(CR_SpawnStartingFormation());
            Invader.OnDespawn += OnInvaderDespawn;
            return true;
        }

        return false;
    }

    public override bool End()
    {
        if (base.End())
        {
            for (int i = invaders.Count - 1; i >= 0; i--)
                Destroy(invaders[i].gameObject);
            invaders.Clear();
            Invader.OnDespawn -= OnInvaderDespawn;
            return true;
        }

        return false;
    }

    private IEnumerator CR_SpawnStartingFormation()
    {
        // Each spawn coroutine waits its own warning time, and starts are staggered by one warning
        // time. The last spawn is awaited, so movement begins only once all six invaders exist.
        StartCoroutine(CR_SpawnInvader(new Point2D(1, 8)));
        yield return new WaitForSeconds(EnemyManager.Instance.SPAWN_WARNING_TIME);
        StartCoroutine(CR_SpawnInvader(new Point2D(2, 8)));
        yield return new WaitForSeconds(EnemyManager.Instance.SPAWN_WARNING_TIME);
        StartCoroutine(CR_SpawnInvader(new Point2D(3, 8)));
        yield return new WaitForSeconds(EnemyManager.Instance.SPAWN_WARNING_TIME);

        StartCoroutine(CR_SpawnInvader(new Point2D(1, 7)));
        yield return new WaitForSeconds(EnemyManager.Instance.SPAWN_WARNING_TIME);
        StartCoroutine(CR_SpawnInvader(new Point2D(2, 7)));
        yield return new WaitForSeconds(EnemyManager.Instance.SPAWN_WARNING_TIME);
        yield return StartCoroutine(CR_SpawnInvader(new Point2D(3, 7)));

        StartCoroutine(CR_Move());
    }

    private IEnumerator CR_SpawnInvader(Point2D gridPosition)
    {
        WorldManager.Instance.NodeLightOn(gridPosition, EnemyManager.Instance.WarnColor);
        yield return new WaitForSeconds(EnemyManager.Instance.SPAWN_WARNING_TIME);
        WorldManager.Instance.NodeLightOff(gridPosition, EnemyManager.Instance.WarnColor);
        invaders.Add(((GameObject)Instantiate(invaderPrefab, WorldManager.Instance.GridToPosition(gridPosition), Quaternion.identity)).GetComponent<Invader>());
    }

    private IEnumerator CR_Move()
    {
        while (invaders.Count > 0)
        {
            // The wait scales with the invader count: six invaders wait 0.9 seconds per step, and
            // one waits 0.15.
            yield return new WaitForSeconds(0.15f * invaders.Count);
            while (GameManager.Instance.IsPaused)
                yield return null;

            bool hasMovedDown = false;
            for (int i = invaders.Count - 1; i >= 0; i--)
            {
                // One invader at the edge it is heading toward is enough. It flips the direction,
                // moves the whole formation down one row and spawns a Destroy fragment, and that
                // step has no sideways move.
                if ((movementDirection.x < 0 && invaders[i].GridPosition.x == 0) || (movementDirection.x > 0 && invaders[i].GridPosition.x == WorldManager.Instance.GridWidth - 1))
                {
                    movementDirection *= -1;
                    invaders.ForEach(x => x.transform.Translate(0, -nodeSize.y, 0));
                    hasMovedDown = true;

                    FragManager.Instance.Spawn(FragmentType.Destroy);
                    break;
                }
            }

            if (!hasMovedDown)
                invaders.ForEach(x => x.transform.Translate(nodeSize.x * movementDirection.x, 0, 0));
        }

        GPGManager.UnlockAchievement("ACHIEVEMENT_ID_SPACE_INVADERS");
        End();
    }
}
