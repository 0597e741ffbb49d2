/*
 * Drives a grid snake enemy. Start places the head left of the grid, queues three cells along row
 * 4, spawns three body segments and starts CR_Move, which steps the head half a cell at a time
 * along the queued path while each segment copies its leader. When the queue empties, the snake
 * plans a route to the nearest active fragment, or else to an available cell, over a world where
 * its own body blocks movement. Eating fragments grows it and shortens its move delay, and eating
 * programs grows it. A nearby Destroy fragment, an overclocked player or dropping below three
 * segments kills it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Snake : MonoBehaviour
{
    private Transform _transform;
    private Collider _collider;

    public GameObject bodyPrefab;
    public int ScoreValue;

    private List<SnakeBody> body = new List<SnakeBody>();
    private Fragment targetFrag;
    private List<Point2D> path = new List<Point2D>();
    private bool isCreatingPath;

    public float delayBetweenMoves;
    public float increaseOnCollect;
    /// <summary>
    /// Current wait per half step. Each fragment eaten lowers it by increaseOnCollect, and CR_Move
    /// never waits less than 0.16 seconds.
    /// </summary>
    private float moveDelay;

    public Point2D GridPosition { get { return WorldManager.Instance.PositionToGrid(_transform.position); } }

    public Point2D TargetPosition
    {
        get
        {
            // With no fragment targeted, the snake heads for an available cell from the world and
            // keeps moving instead of stopping.
            return targetFrag != null ? targetFrag.GridPosition : WorldManager.Instance.GetAvailableGridIndex();
        }
    }

    private void Awake()
    {
        _transform = GetComponent<Transform>();
        _collider = GetComponent<Collider>();

        // The collider stays off until Start has placed the head and built the body, so no trigger
        // fires at the prefab's spawn position.
        _collider.enabled = false;
    }

    private void Start()
    {
        Fragment.OnCollect += OnFragmentCollect;
        SnakeBody.OnDespawn += OnBodyDespawned;
        GameManager.OnPause += OnPause;
        GameManager.OnResume += OnResume;

        moveDelay = delayBetweenMoves;

        Vector3 startPosition = WorldManager.Instance.GridToPosition(0, 4);
        // Sets x to column 0's x minus column 3's x. For evenly spaced columns starting at x 0,
        // this is three cell widths left of column 0.
        startPosition.x -= WorldManager.Instance.GridToPosition(3, 4).x;
        _transform.position = startPosition;

        // These first cells walk the head into the grid along row 4. The three segments all spawn
        // on the head and trail out as it moves.
        path.Add(new Point2D(0, 4));
        path.Add(new Point2D(1, 4));
        path.Add(new Point2D(2, 4));
        for (int i = 0; i < 3; i++)
            AddBodySegment();

        _collider.enabled = true;


        StartCoroutine(CR_Move());
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            // A player who is invulnerable but not overclocked passes through unharmed.
            if (!GameManager.Instance.Player.IsInvulnerable)
            {
                GameManager.Instance.Metrics.KilledBy = "snake";
                GameManager.Instance.GameOver(false);
            }
            else if (GameManager.Instance.Player.IsOverclockActive)
            {
                Kill();
            }
        }
        else if (other.tag == "Fragment")
        {
            // With a delay of 0.5 and an increase of 0.05, one fragment leaves 0.45; CR_Move
            // floors the wait at 0.16.
            moveDelay -= increaseOnCollect;
            other.GetComponent<Fragment>().ForceDestroy();
            AddBodySegment();
        }
        else if (other.tag == "Program")
        {
            other.GetComponent<Enemy>().Despawn(true);
            AddBodySegment();
        }


    }
    private void OnDestroy()
    {
        Fragment.OnCollect -= OnFragmentCollect;
        SnakeBody.OnDespawn -= OnBodyDespawned;
        GameManager.OnPause -= OnPause;
        GameManager.OnResume -= OnResume;

        // Segments are separate objects with no parent link here, so the head destroys them
        // itself.
        for (int i = body.Count - 1; i >= 0; i--)
            Destroy(body[i].gameObject);
    }

    private void OnPause()
    {
        enabled = false;
    }

    private void OnResume()
    {
        enabled = true;
    }

    private void OnFragmentCollect(Fragment frag)
    {
        if (frag.Type == FragmentType.Destroy)
        {
            // The snake is killed when the head is within two cells of the fragment on both axes.
            // With the head at (2,4) and the fragment at (4,5), dx is 2 and dy is 1, both under 3,
            // so the snake dies.
            if (Mathf.Abs(GridPosition.x - frag.GridPosition.x) < 3 && Mathf.Abs(GridPosition.y - frag.GridPosition.y) < 3)
            {
                Kill();
            }
            else
            {
                // Otherwise only segments inside that same range are despawned. Despawn raises
                // OnDespawn, which removes the segment from body, so the index check stops the
                // loop once i lies past the shortened list.
                for (int i = body.Count - 1; i >= 0; i--)
                {
                    if (Mathf.Abs(body[i].GridPosition.x - frag.GridPosition.x) < 3 && Mathf.Abs(body[i].GridPosition.y - frag.GridPosition.y) < 3)
                    {
                        body[i].Despawn(true);
                        if (i > body.Count - 1)
                            break;
                    }
                }
            }
        }
    }

    private void OnBodyDespawned(SnakeBody segment)
    {
        body.Remove(segment);
        // The snake starts with three segments, so losing even one of them kills it.
        if (body.Count < 3)
        {
            Kill();
        }
    }

    /// <summary>
    /// Picks the Active fragment with the smallest squared grid distance from the head. The
    /// comparison is strict, so ties keep the earlier fragment. Returns null when none qualify.
    /// </summary>
    private Fragment ChooseGem()
    {
        if (FragManager.Instance.ActiveFragments.Count == 0)
            return null;

        float bestDistance = 100000;
        Fragment bestFrag = null;

        for (int i = 0; i < FragManager.Instance.ActiveFragments.Count; i++)
        {
            Fragment frag = FragManager.Instance.ActiveFragments[i];

            if (frag.State == FragmentState.Active)
            {
                if ((frag.GridPosition - GridPosition).sqrMagnitude < bestDistance)
                {
                    bestFrag = frag;
                    bestDistance = (bestFrag.GridPosition - GridPosition).sqrMagnitude;
                }
            }
        }

        return bestFrag;
    }

    /// <summary>
    /// Each path cell takes two half steps. difference is measured once, so the two halves together
    /// carry the head onto the cell. Segments move before the head, from last to first, so each one
    /// takes its leader's position before the leader moves.
    /// </summary>
    private IEnumerator CR_Move()
    {
        while (path.Count > 0)
        {
            Vector3 difference = WorldManager.Instance.GridToPosition(path[0]) - _transform.position;

            for (int i = body.Count - 1; i >= 0; i--)
                body[i].Move();
            _transform.position += difference * 0.5f;
            yield return new WaitForSeconds(Mathf.Max(0.16f, moveDelay));
            // Waiting out the pause after the timed wait keeps the next half step from happening
            // while the game is paused.
            while (GameManager.Instance.IsPaused)
                yield return null;

            for (int i = body.Count - 1; i >= 0; i--)
                body[i].Move();
            _transform.position += difference * 0.5f;
            yield return new WaitForSeconds(Mathf.Max(0.16f, moveDelay));
            while (GameManager.Instance.IsPaused)
                yield return null;

            path.RemoveAt(0);
        }

        // Replans from the current cell: first to the nearest fragment, and if that gives no
        // route, to an available cell.
        targetFrag = ChooseGem();
        path = GetPath(GridPosition, TargetPosition);

        if (path.Count == 0)
        {
            targetFrag = null;
            path = GetPath(GridPosition, TargetPosition);
        }
        if (path.Count > 0)
            path.RemoveAt(0);

        // With no way out a step is waited before searching again, so the restart below yields.
        if (path.Count == 0)
            yield return new WaitForSeconds(Mathf.Max(0.16f, moveDelay));

        // Each cycle ends by starting a new CR_Move, so StopAllCoroutines in Kill halts the whole
        // chain.
        StartCoroutine(CR_Move());
    }

    private List<Point2D> GetPath(Point2D from, Point2D to)
    {
        List<Point2D> result = new List<Point2D>();
        // Equal endpoints give an empty path, which CR_Move handles like having no route.
        if (from == to)
            return result;

        // Walks the search-node chain through next and turns each node's X and Y into a Point2D,
        // with z fixed at 0.
        for (Pathfinding.SearchNode node = Pathfinding.PathFinder.FindPath(GetSnakeWorld(), new Pathfinding.Point3D(from.x, from.y, 0), new Pathfinding.Point3D(to.x, to.y, 0)); node != null; node = node.next)
            result.Add(new Point2D(node.position.X, node.position.Y));
        return result;
    }

    private Pathfinding.World GetSnakeWorld()
    {
        // Marks every segment except the first as blocked and clears the head's cell. The first
        // segment's cell is left as the world reports it.
        Pathfinding.World world = WorldManager.GetCurrentWorld();
        for (int i = 1; i < body.Count; i++)
            world.MarkPosition(new Pathfinding.Point3D(body[i].GridPosition.x, body[i].GridPosition.y, 0), true);
        world.MarkPosition(new Pathfinding.Point3D(GridPosition.x, GridPosition.y, 0), false);
        return world;
    }

    public void Kill()
    {
        // Stops movement first, so the coroutine chain ends, then despawns the segments with
        // scoring, awards the head's ScoreValue at its cell and asks the glitch manager to stop
        // the active event.
        StopAllCoroutines();
        for (int i = 0; i < body.Count; i++)
            body[i].Despawn(true);
        GameManager.Instance.AddScore(ScoreValue, GridPosition);
        GameManager.Instance.Player.SafetyNet.RemoveTransform(_transform);
        GPGManager.UnlockAchievement("ACHIEVEMENT_ID_SNAKE");
        GlitchManager.Instance.StopActiveEvent();
    }

    private void AddBodySegment()
    {
        // Each new segment spawns on the current tail, or on the head when there is no body yet,
        // and follows it. The first segment follows the head and each later one follows the
        // segment before it.
        Transform leader = body.Count > 0 ? body[body.Count - 1].transform : _transform;

        SnakeBody newBody = ((GameObject)Instantiate(bodyPrefab, leader.position, leader.rotation)).GetComponent<SnakeBody>();
        newBody.Leader = leader;
        body.Add(newBody);
    }
}
