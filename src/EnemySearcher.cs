/*
 * Drives a searcher enemy that, once spawned, builds a path of three random perpendicular moves,
 * drawing it with a Vectrosity line and lighting its start and end nodes. It then walks the path
 * one node at a time: CR_NextNode turns toward the next node and starts a TweenPosition, and the
 * tween's finish callback calls NextNode again until the path is empty and the enemy despawns.
 * isPaused, set from game pause and Halt, holds both coroutines. Pause and resume shrink and
 * restart the current tween. Despawn and Deactivate switch off the lights, the line and the tween.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;

public class EnemySearcher : Enemy
{
	/// <summary>
	/// Random.Range with ints excludes the upper bound, so GetMove picks distances 1 to 3.
	/// </summary>
	private const int MIN_MOVE_DISTANCE = 1;
	private const int MAX_MOVE_DISTANCE = 4;
	private const float BASE_MOVE_TIME = 1f;

	public GameObject eyeObject;

	private List<Point2D> path;
	private Vector2 lastDirection;
	/// <summary>
	/// (-1, -1) marks that no nodes are lit; LightNodesOn and LightNodesOff act only across that
	/// sentinel, so the lights switch on and off once per path.
	/// </summary>
	private Point2D startPathIndex;
	private Point2D endPathIndex;

	private TweenPosition _tweenPosition;
	private bool isPaused;
	private bool isCreatingPath;

	#region VL
	public Material lineMaterial;
	public Texture2D lineCapTexture;
	private VectorLine vPath;
	#endregion

	protected override void Awake()
	{
		Type = EnemyType.Search;

		_tweenPosition = GetComponent<TweenPosition>();
		// NextNode runs each time a movement tween finishes, which chains the walk from node to
		// node.
		_tweenPosition.AddOnFinished(NextNode);

		startPathIndex = new Point2D(-1, -1);
		endPathIndex = new Point2D(-1, -1);
		path = new List<Point2D>();

		// Four points fit the start node plus the three moves CR_CalculatePath adds; line width
		// scales with the UI's relative size.
		vPath = new VectorLine(gameObject.name + "_vPath", new Vector3[4], lineMaterial, 40 * UIManager.Instance.RelativeSize.x, LineType.Continuous, Joins.Weld);
		EnemyManager.Instance.LoadEndCap("SearchEndCap", EndCap.Mirror, lineMaterial, -0.5f, lineCapTexture);
		vPath.endCap = "SearchEndCap";

		base.Awake();
	}

	protected override void OnPause()
	{
		isPaused = true;

		// The tween's start becomes the current position and its duration shrinks to the unplayed
		// part, so resuming covers the rest at the same speed; duration 2 at tweenFactor 0.25
		// becomes 1.5.
		if (_tweenPosition.enabled)
		{
			_tweenPosition.SetStartToCurrentValue();
			_tweenPosition.duration *= (1 - _tweenPosition.tweenFactor);
			_tweenPosition.enabled = false;
		}

		_animator.SetBool("isMoving", false);

		base.OnPause();
	}

	protected override void OnResume()
	{
		isPaused = GameManager.Instance.Player.IsHaltActive;

		// Stays still while Halt is active, while the path is still being built (CR_CalculatePath
		// starts movement itself), or when no nodes are left.
		if (!isPaused && !isCreatingPath && path.Count > 0)
		{
			_tweenPosition.ResetToBeginning();
			_tweenPosition.PlayForward();

			_animator.SetBool("isMoving", true);
		}

		base.OnResume();
	}

	private void OnLagGlitchPulse(int count)
	{
		// A non-zero pulse resets the tween to its start, jumping the enemy back to where the
		// current segment began.
		if (count != 0)
		{
			_tweenPosition.tweenFactor = 0;
		}
	}

	private IEnumerator CR_CalculatePath()
	{
		isCreatingPath = true;
		path.Clear();
		vPath.points3.Clear();
		vPath.drawStart = 0;
		vPath.points3.Add(WorldManager.Instance.GridToPosition(GridPosition));

		vPath.active = true;
		vPath.Draw3D();

		// The start node sits at index 0 so the first NextNode call drops it, leaving the three
		// move targets.
		path.Add(GridPosition);

		// Each move comes after any pause and a 0.25 second wait, so the line grows one segment at
		// a time.
		for (int i = 0; i < 3; i++)
		{
			while (isPaused)
			{
				yield return null;
			}

			yield return new WaitForSeconds(0.25f);
			path.Add((Point2D)GetMove((Vector2)path[path.Count - 1]));

			vPath.points3.Add(WorldManager.Instance.GridToPosition(path[path.Count - 1]));
			vPath.Draw3D();
		}

		LightNodesOn();

		// Starts the walk; the tween's finish callback then calls NextNode for each later node.
		NextNode();

		isCreatingPath = false;
	}

	private void NextNode()
	{
		// Drops the node just reached; once none remain, the searcher despawns as not killed.
		if (path.Count > 0)
		{
			path.RemoveAt(0);
		}

		if (path.Count == 0)
		{
			Despawn(false);
		}
		else
		{
			StartCoroutine(CR_NextNode());
		}
	}

	private IEnumerator CR_NextNode()
	{
		// Move time grows with distance and shrinks with global speed and corruption: 3 nodes at
		// speed 1 with multiplier 1.5 take 3 / 1.5 = 2 seconds.
		float moveDist = (GridPosition - path[0]).magnitude;

		float otfMoveTime = BASE_MOVE_TIME 
			* (1f / GameManager.Instance.GlobalSpeedModifier) 
			* (1f / EnemyManager.Instance.CorruptionSpeedMultiplier) 
			* moveDist;

		_tweenPosition.from = _transform.position;
		_tweenPosition.to = WorldManager.Instance.GridToPosition(path[0]);
		_tweenPosition.duration = otfMoveTime;
		_tweenPosition.tweenFactor = 0;
		// Kept disabled so the enemy does not slide while it turns.
		_tweenPosition.enabled = false;

		// Work out the angle between the positions
		Vector2 diff = (Vector2)(path[0] - GridPosition);
		// A grid step of (0, 1) gives angle 0 and no rotation; a step of (1, 0) gives atan2(0, 1)
		// + pi/2, which is 90 degrees and is applied as z = -90.
		float angle = Mathf.Atan2(-diff.y, diff.x) + Mathf.PI / 2;

		Quaternion originalRotation = _transform.rotation;
		Quaternion newRotation = Quaternion.Euler(0f, 0f, Mathf.Rad2Deg * -angle);
		if (originalRotation != newRotation)
		{
			// At corruption 0 the turn takes about a third of a second; each corruption point adds
			// 3 to the rate.
			float rotationSpeed = 3f + 3 * GameManager.Instance.Corruption;

			float t = 0f;
			while (t < 1.0f)
			{
				yield return null;

				while (isPaused)
				{
					yield return null;
				}

				_transform.rotation = Quaternion.Lerp(originalRotation, newRotation, t);
				t += Time.deltaTime * rotationSpeed;
			}
		}

		// Snaps to the exact target, since the lerp loop stops before applying t = 1.
		_transform.rotation = newRotation;

		// If paused during the turn, OnResume restarts the tween instead.
		if (!isPaused)
		{
			_tweenPosition.enabled = true;
			_animator.SetBool("isMoving", true);
		}
	}

	private void LightNodesOn()
	{
		Point2D invalidNode = new Point2D(-1, -1);
		// Lights the current node and the path's final move target.
		if (startPathIndex == invalidNode && endPathIndex == invalidNode)
		{
			WorldManager.Instance.NodeLightOn(GridPosition, ActionColor);
			WorldManager.Instance.NodeLightOn(path[path.Count - 1], ActionColor);
			startPathIndex = GridPosition;
			endPathIndex = path[path.Count - 1];
		}
	}

	private void LightNodesOff()
	{
		Point2D invalidNode = new Point2D(-1, -1);
		if (startPathIndex != invalidNode && endPathIndex != invalidNode)
		{
			WorldManager.Instance.NodeLightOff(startPathIndex, ActionColor);
			WorldManager.Instance.NodeLightOff(endPathIndex, ActionColor);
			startPathIndex = new Point2D(-1, -1);
			endPathIndex = new Point2D(-1, -1);
		}
	}

	/// <summary>
	/// Removing the last direction and its reverse leaves the two sideways ones, or all four before
	/// the first move while lastDirection is zero. Directions whose first step leaves the grid are
	/// then dropped.
	/// </summary>
	private Vector2 GetMove(Vector2 fromPosition)
	{
		List<Vector2> directions = new List<Vector2>()
		{
			new Vector2(1, 0),
			new Vector2(0, 1),
			new Vector2(-1, 0),
			new Vector2(0, -1)
		};

		// reduce list to available
		directions.Remove(lastDirection);
		directions.Remove(-lastDirection);

		for (int i = 0; i < directions.Count; i++)
		{
			Vector2 target = fromPosition + directions[i];
			if (!Helpers.IsInsideGrid(target, WorldManager.Instance.GridWidth, WorldManager.Instance.GridHeight))
			{
				directions.RemoveAt(i);
				i--;
			}
		}

		// Choose direction
		int index = UnityEngine.Random.Range(0, directions.Count);
		int distance = UnityEngine.Random.Range(MIN_MOVE_DISTANCE, MAX_MOVE_DISTANCE);
		Vector2 move = directions[index] * distance;

		// Check new position is on the grid, else set to the edge
		if (fromPosition.x + move.x < 0)
		{
			move.x = -fromPosition.x;
		}
		else if (fromPosition.x + move.x >= WorldManager.Instance.GridWidth)
		{
			move.x = WorldManager.Instance.GridWidth - 1 - fromPosition.x;
		}
		else if (fromPosition.y + move.y < 0)
		{
			move.y = -fromPosition.y;
		}
		else if (fromPosition.y + move.y >= WorldManager.Instance.GridHeight)
		{
			move.y = WorldManager.Instance.GridHeight - 1 - fromPosition.y;
		}

		// Stored as a unit vector so the next call's Remove matches an entry in directions.
		lastDirection = move;
		lastDirection.Normalize();

		return fromPosition + move;
	}

	#region Controls

	public override bool Spawn(Vector3 worldPosition)
	{
		if (base.Spawn(worldPosition))
		{
			FrameRateGlitch.OnPulse += OnLagGlitchPulse;
			
			// Pins the tween to the spawn point so nothing moves before the path exists.
			_tweenPosition.enabled = false;
			_tweenPosition.SetStartToCurrentValue();
			_tweenPosition.SetEndToCurrentValue();

			XAudioEngine.Instance.Play("sfx/prog/prog_search_spawn");

			return true;
		}

		return false;
	}

	protected override IEnumerator CR_Spawn(float delay)
	{
		yield return base.StartCoroutine(base.CR_Spawn(delay));

		// Reads pause and Halt directly, so a state that began before the spawn finished still
		// holds the path coroutine.
		isPaused = GameManager.Instance.IsPaused || GameManager.Instance.Player.IsHaltActive;

		StartCoroutine(CR_CalculatePath());
	}

	public override bool Despawn(bool wasKilled)
	{
		if (base.Despawn(wasKilled))
		{
			// Despawn and Deactivate both clear the lights; the sentinel reset makes the second
			// LightNodesOff do nothing.
			LightNodesOff();

			_tweenPosition.enabled = false;
			vPath.active = false;

			if (wasKilled)
			{
				XAudioEngine.Instance.Play("sfx/prog/prog_search_death");
			}
			else
			{
				XAudioEngine.Instance.Play("sfx/prog/prog_search_despawn");
			}

			return true;
		}

		return false;
	}

	protected override bool Deactivate()
	{
		if (base.Deactivate())
		{
			// Pairs with the subscription in Spawn, so a pooled searcher stops reacting to pulses.
			FrameRateGlitch.OnPulse -= OnLagGlitchPulse;

			LightNodesOff();

			// Cleared so that OnResume on a reused searcher is not blocked by the flag from its
			// previous path.
			isCreatingPath = false;

			vPath.active = false;

			_tweenPosition.enabled = false;

			path.Clear();

			return true;
		}
		return false;
	}

	#endregion
}
