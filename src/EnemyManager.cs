/*
 * Runs enemy spawning: for each enemy type it keeps a pool and a countdown, and Update lowers each
 * registered countdown every frame and spawns that type once it drops below zero. A spawn first
 * lights a warning on the target grid node, then waits SPAWN_WARNING_TIME and any pause. It then
 * takes an object from the pool and records it in activeEnemies if the enemy accepts the position.
 * GameManager events drive the lifecycle: OnBeginGame rebuilds the countdowns, game over and pause
 * disable Update, resume re-enables it, and game exit resets pool sizes. It also sets up the
 * shared Vectrosity canvases and registers each line end cap name once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Vectrosity;

public class EnemyManager : MonoBehaviour
{
	/// <summary>
	/// One slot per EnemyType name; Awake reads slots 0, 1 and 2 as the Block, Search and Hunt
	/// prefabs, so the inspector order must match.
	/// </summary>
	[SerializeField]
	private GameObject[] enemyPrefabs = new GameObject[Enum.GetNames(typeof(EnemyType)).Length];
	private Dictionary<EnemyType, BasicPool> enemyPools = new Dictionary<EnemyType, BasicPool>();
	private List<Enemy> activeEnemies = new List<Enemy>();
	/// <summary>
	/// Holds only the types whose difficulty curve has a value; it is cleared and refilled on every
	/// OnBeginGame, and both Update and GetSpawnType read from it.
	/// </summary>
	private Dictionary<EnemyType, SpawnContainer> enemySpawnTimes = new Dictionary<EnemyType, SpawnContainer>();

	public float SPAWN_WARNING_TIME = .5f;
	public Color WarnColor;

	#region Singleton
	private static EnemyManager instance = null;
	public static EnemyManager Instance { get { return instance; } }

	private void Awake()
	{
		// A second manager destroys its own object and returns before creating pools or
		// subscribing to events, leaving the first instance in place.
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}

		instance = this;

		// Create object pools
		enemyPools.Add(EnemyType.Block, new BasicPool(enemyPrefabs[0], "Blocker", 7, transform));
		enemyPools.Add(EnemyType.Search, new BasicPool(enemyPrefabs[1], "Searcher", 3, transform));
		enemyPools.Add(EnemyType.Hunt, new BasicPool(enemyPrefabs[2], "Hunter", 2, transform));

		// Set up Vectrosity
		VectorLine.SetCanvasCamera(Camera.main);
		VectorLine.canvas3D.gameObject.layer = 0; // For Optimisation
		VectorLine.canvas3D.sortingLayerName = "BackgroundFX";
		VectorLine.canvas3D.sortingOrder = 0;
		VectorLine.canvas.gameObject.layer = 0; // For Optimisation
		VectorLine.canvas.sortingLayerName = "BackgroundFX";
		VectorLine.canvas.sortingOrder = 0;

		// Add listeners
		GameManager.OnBeginGame += OnBeginGame;
		GameManager.OnGameOver += OnGameOver;
		GameManager.OnGameExit += Reset;
		GameManager.OnPause += OnPause;
		GameManager.OnResume += OnResume;
	}
	#endregion

	public List<Enemy> ActiveEnemies
	{
		get { return activeEnemies; }
	}
	/// <summary>
	/// Grows linearly with corruption: Corruption 2 gives 1 + 2/4 = 1.5. EnemySearcher divides its
	/// move time by this.
	/// </summary>
	public float CorruptionSpeedMultiplier
	{
		get { return 1 + GameManager.Instance.Corruption / 4f; }
	}

	private void Start()
	{
		// Each type's rarity is one minus its share of the summed curve midpoints, so a shorter
		// spawn time gives a larger value; with midpoints 2, 4 and 6 the total is 12, and Block,
		// Search and Hunt get 0.83, 0.67 and 0.5.
		float totalTime = GameManager.Instance.Difficulty.BlockEnemySpawnTime.EvaluateMidpoint()
			+ GameManager.Instance.Difficulty.SearchEnemySpawnTime.EvaluateMidpoint()
			+ GameManager.Instance.Difficulty.HuntEnemySpawnTime.EvaluateMidpoint();
		Enemy.SetRarity(EnemyType.Block, 1 - GameManager.Instance.Difficulty.BlockEnemySpawnTime.EvaluateMidpoint() / totalTime);
		Enemy.SetRarity(EnemyType.Search, 1 - GameManager.Instance.Difficulty.SearchEnemySpawnTime.EvaluateMidpoint() / totalTime);
		Enemy.SetRarity(EnemyType.Hunt, 1 - GameManager.Instance.Difficulty.HuntEnemySpawnTime.EvaluateMidpoint() / totalTime);
	}

	private void Update()
	{
		if (!GameManager.Instance.Player.IsHaltActive && GameManager.Instance.CanSpawn)
		{
			// Overclock makes the countdowns run at double speed; Halt or a false CanSpawn stops
			// them entirely.
			float deltaTime = Time.deltaTime * (GameManager.Instance.Player.IsOverclockActive ? 2 : 1);
			for (int i = 0; i < enemySpawnTimes.Count; i++)
			{
				// The Recalculate in CR_Spawn runs before that coroutine's first yield, so it
				// happens within this same loop iteration when Spawn fires.
				enemySpawnTimes.ElementAt(i).Value.SpawnDelay -= deltaTime;

				if (enemySpawnTimes.ElementAt(i).Value.SpawnDelay < 0)
				{
					Spawn(enemySpawnTimes.ElementAt(i).Key);
				}
			}
		}
	}

	private void OnBeginGame()
	{
		gameObject.SetActive(true);
		enabled = true;

		// This needs to be inside the Begin Game method
		// for when a user restarts the game
		// e.g. They die and retry.
		enemySpawnTimes.Clear();
		CheckSpawnCurve(EnemyType.Block, GameManager.Instance.Difficulty.BlockEnemySpawnTime);
		CheckSpawnCurve(EnemyType.Search, GameManager.Instance.Difficulty.SearchEnemySpawnTime);
		CheckSpawnCurve(EnemyType.Hunt, GameManager.Instance.Difficulty.HuntEnemySpawnTime);
	}

	private void OnGameOver()
	{
		// Disabling only stops Update; coroutines keep running, and SpawnEntity checks
		// isActiveAndEnabled, so warnings already shown finish without producing an enemy.
		enabled = false;
	}

	private void OnPause()
	{
		enabled = false;
	}

	private void OnResume()
	{
		enabled = true;
	}

	public void Spawn(int count)
	{
		for (int i = 0; i < count; i++)
		{
			Spawn(GetSpawnType());
		}
	}

	public void Spawn(int count, float delayBetweenSpawns)
	{
		// With more than one enemy, spawn i starts after i * delayBetweenSpawns, so the first is
		// immediate, and each type is picked when its coroutine fires, not now. Zero or one goes
		// to the immediate overload, and a negative count spawns nothing.
		if (count > 1)
		{
			for (int i = 0; i < count; i++)
			{
				StartCoroutine(CR_DelayedSpawn(i * delayBetweenSpawns));
			}
		}
		else
		{
			Spawn(count);
		}
	}

	public void Spawn(EnemyType type)
	{
		Spawn(type, (Vector2)SmartGridPosition(type));
	}

	public void Spawn(EnemyType type, Vector2 gridPosition)
	{
		StartCoroutine(CR_Spawn(type, gridPosition));
	}

	/// <summary>
	/// Requires type to be in enemySpawnTimes, or the indexer throws. The warning light is turned
	/// off with the same colour it was lit with, after the fixed wait and any pause, and before the
	/// enemy is placed.
	/// </summary>
	private IEnumerator CR_Spawn(EnemyType type, Vector2 gridPosition)
	{
		// Reset the spawn time
		enemySpawnTimes[type].Recalculate();

		// Activate warning light
		WarnNode(isOn: true, type: type, gridPosition: gridPosition);

		// Wait
		yield return new WaitForSeconds(SPAWN_WARNING_TIME);

		// Wait if game is paused
		while (GameManager.Instance.IsPaused)
		{
			yield return null;
		}

		// Turn off warning light
		WarnNode(isOn: false, type: type, gridPosition: gridPosition);

		// Spawn the enemy
		SpawnEntity(type, gridPosition);
	}

	private IEnumerator CR_DelayedSpawn(float delay)
	{
		yield return new WaitForSeconds(delay);

		Spawn(GetSpawnType());
	}

	private void SpawnEntity(EnemyType type, Vector2 gridPosition)
	{
		// Covers game over or exit during the warning: the light is already off and no pooled
		// object is taken.
		if (!isActiveAndEnabled)
		{
			return;
		}

		GameObject clone = enemyPools[type].GetNextInactive();
		Enemy enemy = clone.GetComponent<Enemy>();

		// Only enemies whose own Spawn accepts the world position join activeEnemies.
		if (enemy.Spawn(WorldManager.Instance.GridToPosition((Point2D)gridPosition)))
		{
			activeEnemies.Add(enemy);
		}
	}

	private void WarnNode(bool isOn, EnemyType type, Vector2 gridPosition)
	{
		Color actionColor = Enemy.GetActionColour(type);

		if (isOn)
		{
			WorldManager.Instance.NodeLightOn((Point2D)gridPosition, actionColor);
		}
		else
		{
			WorldManager.Instance.NodeLightOff((Point2D)gridPosition, actionColor);
		}
	}

	public EnemyType GetSpawnType()
	{
		// Picks the registered type with the smallest remaining delay, the one closest to
		// spawning; on a tie the later entry wins. Aggregate throws if no curve was registered.
		return enemySpawnTimes.Aggregate((l, r) => l.Value.SpawnDelay < r.Value.SpawnDelay ? l : r).Key;
	}

	public void DespawnAll()
	{
		// Walks backwards so the indices stay valid if an enemy leaves activeEnemies while
		// despawning.
		for (int i = activeEnemies.Count - 1; i >= 0; i--)
		{
			activeEnemies[i].Despawn(false);
		}
	}

	public void RemoveFromCurrent(Enemy enemy)
	{
		activeEnemies.Remove(enemy);
	}
	
	private Point2D SmartGridPosition(EnemyType type)
	{
		// A random free node, or any node when none is available. The type argument plays no part
		// in the choice.
		return WorldManager.Instance.GetAvailableGridIndex();
	}

	public List<Point2D> OccupiedGridNodes()
	{
		// One entry per active enemy, so two enemies on one node give a repeated point.
		return activeEnemies.Select(x => x.GridPosition).ToList();
	}

	private void CheckSpawnCurve(EnemyType type, SpawnCurve curve)
	{
		if (curve.HasValue)
		{
			enemySpawnTimes.Add(type, new SpawnContainer(curve, GameManager.Instance.Difficulty.GetFloatValue(curve)));
		}
	}

	public void Reset()
	{
		for (int i = 0; i < enemyPools.Count; i++)
		{
			enemyPools.ElementAt(i).Value.ResetPoolSize();
		}
	}

	private List<string> lineCapNames = new List<string>();

	/// <summary>
	/// End caps are registered once per name; later calls with the same name are ignored even if
	/// material, offset or textures differ, which lets every EnemySearcher call this from Awake.
	/// </summary>
	public void LoadEndCap(string name, EndCap type, Material lineMaterial, float offset, params Texture2D[] textures)
	{
		if (!lineCapNames.Contains(name))
		{
			VectorLine.SetEndCap(name, type, lineMaterial, offset, textures);
			lineCapNames.Add(name);
		}
	}
}
