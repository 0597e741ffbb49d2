/*
 * Drives a chasing enemy that walks the grid one cell at a time. Each finished position tween
 * calls FollowPath, which picks a target, recomputes a path with PathFinder on the empty world and
 * starts the next leg through MoveToNext. While alive it chases the player, or heads for the first
 * active enemy when the player's overclock is on, and it spawns an Overclock fragment every 15
 * seconds. Kill switches it to a dead state that walks back to the grid centre. Spawn reactivates
 * it and, one second later, enables its collider, subscribes to fragment collection and starts the
 * walk. Pause and resume freeze and restart the current tween.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using Pathfinding;
using UnityEngine;

public class Blinky : MonoBehaviour {
    /// <summary>
    /// Seconds between Overclock fragment spawns; Spawn and Update both reset the countdown to this
    /// value.
    /// </summary>
    const float SPAWNS_OVERCLOCK_AFTER = 15;

	/// <summary>
	/// Raised by Kill after the score and state change; it starts as an empty lambda so Invoke
	/// needs no null check.
	/// </summary>
	public static Action OnDeath = () => {};

    private Transform _transform;
    private Animator _animator;
    private Collider _collider;
    private TweenPosition _tweenPosition;

    /// <summary>
    /// Remaining cells to walk; after FollowPath drops the first entry, path[0] is the cell the
    /// current tween moves toward.
    /// </summary>
    private List<Point2D> path = new List<Point2D>();
    /// <summary>
    /// World position being chased; TargetPosition turns it into a grid cell, which CalculatePath
    /// clamps into the grid.
    /// </summary>
    private Vector3 target;

    public float moveSpeed;
	public int ScoreValue;

	private bool isDead = false;
    private bool isFrightened = false;
    private float timeUntilOverclock = 0;

    public Point2D GridPosition { get { return WorldManager.Instance.PositionToGrid (_transform.position); } }
    public Point2D TargetPosition { get { return WorldManager.Instance.PositionToGrid(target); } }

    void Awake () {
        _transform = GetComponent<Transform>();
        _animator = GetComponent<Animator>();
        _collider = GetComponent<Collider>();
        _tweenPosition = GetComponent<TweenPosition>();
        // Every completed tween leg re-enters FollowPath, so the walk continues without any
        // per-frame movement code.
        _tweenPosition.AddOnFinished(FollowPath);

        // Starts hidden and harmless until Spawn activates it and CR_Spawn enables the collider.
        _collider.enabled = false;
        gameObject.SetActive(false);
    }

    void Start () {
        GameManager.OnPause += OnPause;
        GameManager.OnResume += OnResume;
    }

    void Update () {
        if (!isDead) {
            // Counts down only while alive. When it drops below zero it is reset to 15 before
            // spawning, so one fragment appears per 15 seconds of alive time, about 900 frames at
            // 60 fps.
            timeUntilOverclock -= Time.deltaTime;
            if (timeUntilOverclock < 0) {
                timeUntilOverclock = SPAWNS_OVERCLOCK_AFTER;
                FragManager.Instance.Spawn(FragmentType.Overclock);
            }
        }
    }

    void OnTriggerEnter (Collider other) {
        // A vulnerable player loses. An invulnerable player with overclock active kills Blinky,
        // and an invulnerable player without overclock passes through with no effect.
        if (other.tag == "Player") {
            if (!GameManager.Instance.Player.IsInvulnerable) {
                GameManager.Instance.Metrics.KilledBy = "blinky";
                GameManager.Instance.GameOver(false);
            } else if (GameManager.Instance.Player.IsOverclockActive) {
                Kill();
            }
        } else if (other.tag == "Program") {
            other.GetComponent<Enemy>().Despawn(true);
        } else if (other.tag == "Fragment") {
            other.GetComponent<Fragment>().ForceDestroy();
        }
    }

    /// <summary>
    /// Drops the fragment subscription that CR_Spawn adds.
    /// </summary>
    void OnDisable () {
        Fragment.OnCollect -= OnFragmentCollect;
    }

    void OnDestroy () {
        GameManager.OnPause -= OnPause;
        GameManager.OnResume -= OnResume;
    }

    /// <summary>
    /// Pausing keeps the leg's progress. The tween's start becomes the current position and its
    /// duration shrinks to the remaining share, so a 0.4 s leg paused at factor 0.25 becomes a 0.3
    /// s leg from here, which OnResume replays from its beginning.
    /// </summary>
    void OnPause () {
        enabled = false;
        _tweenPosition.SetStartToCurrentValue();
        _tweenPosition.duration *= (1 - _tweenPosition.tweenFactor);
        _tweenPosition.enabled = false;
    }

    void OnResume () {
        enabled = true;
        _tweenPosition.ResetToBeginning();
        _tweenPosition.PlayForward();
    }

    /// <summary>
    /// A Destroy fragment collected less than 3 cells away on both axes kills Blinky. For example,
    /// Blinky at (5,5) with a fragment at (7,3) is in range, but a fragment at (8,5) is not.
    /// </summary>
    private void OnFragmentCollect (Fragment f) {
        if (f.Type == FragmentType.Destroy && Mathf.Abs(GridPosition.x - f.GridPosition.x) < 3 && Mathf.Abs(GridPosition.y - f.GridPosition.y) < 3) {
            Kill();
        }
    }

    /// <summary>
    /// Rebuilds path from the current cell to the clamped target cell by copying PathFinder's
    /// linked SearchNode chain in order. A null result leaves path empty, which FollowPath answers
    /// with a retry.
    /// </summary>
    private void CalculatePath () {
        path.Clear();
        Point3D start = new Point3D(GridPosition.x, GridPosition.y, 0);
        Point3D dest = new Point3D(Mathf.Clamp(TargetPosition.x, 0, WorldManager.Instance.GridWidth - 1), Mathf.Clamp(TargetPosition.y, 0, WorldManager.Instance.GridHeight - 1), 0);
        for (SearchNode node = PathFinder.FindPath(WorldManager.GetEmptyWorld(), start, dest); node != null; node = node.next) {
            path.Add(new Point2D(node.position.X, node.position.Y));
        }
    }

    /// <summary>
    /// Retries half a second later when no step was available, so Blinky does not idle for good.
    /// </summary>
    private IEnumerator CR_ReattemptPath () {
        yield return new WaitForSeconds(0.5f);
        FollowPath();
    }

    /// <summary>
    /// Chooses the next leg. When dead and already on the centre cell, it tweens to the origin over
    /// 0.2 s and stops; when dead elsewhere, it targets the origin. When alive, it targets the
    /// first active enemy (or the origin if there is none) during overclock, and the player
    /// otherwise, and it syncs the frightened flag to the animator.
    /// </summary>
    private void FollowPath () {
        if (isDead) {
            if (GridPosition == WorldManager.Instance.CenterNode.Index) {
                TweenPosition.Begin(gameObject, 0.2f, Vector3.zero);
                return;
            } else {
                target = Vector3.zero;
            }
        } else {
            if (GameManager.Instance.Player.IsOverclockActive) {
                isFrightened = true;
                target = EnemyManager.Instance.ActiveEnemies.Count > 0 ? EnemyManager.Instance.ActiveEnemies[0].transform.position : Vector3.zero;
            } else {
                isFrightened = false;
                target = GameManager.Instance.Player.transform.position;
            }
            _animator.SetBool("isFrightened", isFrightened);
        }
        CalculatePath();
        // A single-entry path means Blinky already stands on the target cell. Alive, it retries
        // later; dead, it stops and clears its facing. An empty path also retries.
        if (path.Count > 0) {
            path.RemoveAt(0);
            if (path.Count > 0) {
                MoveToNext();
            } else if (!isDead) {
                StartCoroutine(CR_ReattemptPath());
            } else {
                _animator.SetFloat("dir-x", 0);
                _animator.SetFloat("dir-y", 0);
            }
        } else {
            StartCoroutine(CR_ReattemptPath());
        }
    }

    private void MoveToNext () {
        // The leg time is one over moveSpeed, divided by the global speed modifier. For example,
        // moveSpeed 4 with modifier 2 gives 0.125 s, which is doubled to 0.25 s while frightened
        // and halved to 0.0625 s while dead.
        float duration = (1f / moveSpeed) * (1f / GameManager.Instance.GlobalSpeedModifier);

        if (isFrightened) {
            duration *= 2;
        } else if (isDead) {
            duration *= 0.5f;
        }

        _tweenPosition.from = _transform.position;
        _tweenPosition.to = WorldManager.Instance.GridToPosition(path[0]);
        _tweenPosition.duration = duration;
        _tweenPosition.tweenFactor = 0;
        // While the player's halt is active, the leg is configured but the tween stays disabled,
        // so Blinky holds still.
        _tweenPosition.enabled = !GameManager.Instance.Player.IsHaltActive;

        // The facing is the grid difference to the next cell, such as (1,0) for a step along +x.
        Point2D dir = path[0] - GridPosition;
        _animator.SetFloat("dir-x", dir.x);
        _animator.SetFloat("dir-y", dir.y);
    }

    /// <summary>
    /// Reactivates at position and restarts the Overclock countdown; the walk waits for CR_Spawn
    /// one second later.
    /// </summary>
    public void Spawn (Vector3 position) {
        gameObject.SetActive(true);
        enabled = true;
		isDead = false;
        _transform.position = position;
        timeUntilOverclock = SPAWNS_OVERCLOCK_AFTER;
        _animator.SetBool("isDead", false);
		_animator.SetBool("isDestroy", false);
        _animator.SetBool("isSpawnAgain", isDead);
        StartCoroutine(CR_Spawn());
	}

    /// <summary>
    /// Awards ScoreValue and leaves the player's SafetyNet. It disables collision and Update, which
    /// halts the Overclock countdown, stops the current tween, and after 0.8 s resumes FollowPath
    /// in dead mode toward the centre.
    /// </summary>
    public void Kill () {
        _animator.SetBool("isFrightened", false);
		_animator.SetBool("isDestroy", true);
		_animator.SetBool("isDead", true);
		_animator.SetFloat("dir-x", 0);
		_animator.SetFloat("dir-y", 0);

		isDead = true;
		isFrightened = false;
		GameManager.Instance.AddScore(ScoreValue, _transform.position);
        GameManager.Instance.Player.SafetyNet.RemoveTransform(_transform);
        enabled = false;
        _collider.enabled = false;
		OnDeath.Invoke();

        _tweenPosition.enabled = false;
        StartCoroutine(CR_FollowPathAfter(0.8f));
    }

    /// <summary>
    /// For one second after spawning, Blinky cannot collide or move.
    /// </summary>
    private IEnumerator CR_Spawn () {
        yield return new WaitForSeconds(1f);
        _collider.enabled = true;
        _animator.SetBool("isSpawnAgain", false);
        Fragment.OnCollect += OnFragmentCollect;
        FollowPath();
    }

    private IEnumerator CR_FollowPathAfter (float delay) {
        yield return new WaitForSeconds(delay);
        _animator.SetBool("isDestroy", false);
        FollowPath();
    }

    private IEnumerator CR_SetBoolAfter (Action<bool> target, bool value, float delay) {
		yield return new WaitForSeconds(delay);
        target(value);
    }
}
