/*
 * Spawns and tracks collectible fragments during a round. Each of the seven types gets a pool in
 * Awake and, when its difficulty curve has a value, a countdown container rebuilt in OnBeginGame;
 * Update ticks these down and spawns a type once its delay drops below zero. Each spawn lights its
 * grid node for SPAWN_WARNING_TIME, waits out any pause, then takes a fragment from the pool and
 * records it in activeFragments. Game over and pause disable the component, stopping the
 * countdowns and dropping pending spawns at the last step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FragManager : MonoBehaviour
{
    private static FragManager instance = null;

    public CachedEffect defragEffect;
    public CachedEffect haltEffect;

    /// <summary>
    /// Pools read this array by position, so its entries must follow the order Add, Chaos, Defrag,
    /// Destroy, Halt, Hide, Overclock.
    /// </summary>
    [SerializeField]
    private GameObject[] fragPrefabs = new GameObject[Enum.GetNames(typeof(FragmentType)).Length];
    private Dictionary<FragmentType, BasicPool> fragPools = new Dictionary<FragmentType, BasicPool>();
    private List<Fragment> activeFragments = new List<Fragment>();

    /// <summary>
    /// Holds only types whose spawn curve has a value; CR_Spawn's indexer throws
    /// KeyNotFoundException for a type missing here.
    /// </summary>
    private Dictionary<FragmentType, SpawnContainer> fragSpawnTimes = new Dictionary<FragmentType, SpawnContainer>();

    /// <summary>
    /// Seconds a node stays lit as a warning before its fragment appears.
    /// </summary>
    public float SPAWN_WARNING_TIME = 0.5f;

    public static FragManager Instance { get { return instance; } }

    public List<Fragment> ActiveFragments { get { return activeFragments; } }

    //-------------------------------------------------------------------------

    private void Awake()
    {
        // singleton
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        instance = this;

        fragPools.Add(FragmentType.Add, new BasicPool(fragPrefabs[0], "Add", 7, this.transform));
        fragPools.Add(FragmentType.Chaos, new BasicPool(fragPrefabs[1], "Chaos", 1, this.transform));
        fragPools.Add(FragmentType.Defrag, new BasicPool(fragPrefabs[2], "Defrag", 1, this.transform));
        fragPools.Add(FragmentType.Destroy, new BasicPool(fragPrefabs[3], "Destroy", 4, this.transform));
        fragPools.Add(FragmentType.Halt, new BasicPool(fragPrefabs[4], "Halt", 1, this.transform));
        fragPools.Add(FragmentType.Hide, new BasicPool(fragPrefabs[5], "Hide", 1, this.transform));
        fragPools.Add(FragmentType.Overclock, new BasicPool(fragPrefabs[6], "Overclock", 1, this.transform));

        GameManager.OnBeginGame += OnBeginGame;
        GameManager.OnGameOver += OnGameOver;
        GameManager.OnGameExit += Reset;
        GameManager.OnPause += OnPause;
        GameManager.OnResume += OnResume;

    }

    private void Start()
    {
        // Each type's rarity is one minus its share of the summed midpoint spawn times; with
        // midpoints summing to 20, a type whose midpoint is 2 gets 1 - 2/20 = 0.9.
        float total = GameManager.Instance.Difficulty.AddFragSpawnTime.EvaluateMidpoint(0.5f);
        total += GameManager.Instance.Difficulty.ChaosFragSpawnTime.EvaluateMidpoint(0.5f);
        total += GameManager.Instance.Difficulty.DefragFragSpawnTime.EvaluateMidpoint(0.5f);
        total += GameManager.Instance.Difficulty.DestroyFragSpawnTime.EvaluateMidpoint(0.5f);
        total += GameManager.Instance.Difficulty.HaltFragSpawnTime.EvaluateMidpoint(0.5f);
        total += GameManager.Instance.Difficulty.HideFragSpawnTime.EvaluateMidpoint(0.5f);
        total += GameManager.Instance.Difficulty.OverclockFragSpawnTime.EvaluateMidpoint(0.5f);

        Fragment.SetRarity(FragmentType.Add, 1f - (GameManager.Instance.Difficulty.AddFragSpawnTime.EvaluateMidpoint(0.5f) / total));
        Fragment.SetRarity(FragmentType.Chaos, 1f - (GameManager.Instance.Difficulty.ChaosFragSpawnTime.EvaluateMidpoint(0.5f) / total));
        Fragment.SetRarity(FragmentType.Defrag, 1f - (GameManager.Instance.Difficulty.DefragFragSpawnTime.EvaluateMidpoint(0.5f) / total));
        Fragment.SetRarity(FragmentType.Destroy, 1f - (GameManager.Instance.Difficulty.DestroyFragSpawnTime.EvaluateMidpoint(0.5f) / total));
        Fragment.SetRarity(FragmentType.Halt, 1f - (GameManager.Instance.Difficulty.HaltFragSpawnTime.EvaluateMidpoint(0.5f) / total));
        Fragment.SetRarity(FragmentType.Hide, 1f - (GameManager.Instance.Difficulty.HideFragSpawnTime.EvaluateMidpoint(0.5f) / total));
        Fragment.SetRarity(FragmentType.Overclock, 1f - (GameManager.Instance.Difficulty.OverclockFragSpawnTime.EvaluateMidpoint(0.5f) / total));
    }


    // --- IMPLEMENTATION
    private void Update()
    {
        if (GameManager.Instance.CanSpawn)
        {
            for (int i = 0; i < fragSpawnTimes.Count; i++)
            {
                // Spawn starts CR_Spawn, which calls Recalculate on this type's container before
                // its first yield, in this same frame, so the container is recalculated before
                // this check runs again.
                fragSpawnTimes.ElementAt(i).Value.SpawnDelay -= Time.deltaTime;

                if (fragSpawnTimes.ElementAt(i).Value.SpawnDelay < 0)
                    Spawn(fragSpawnTimes.ElementAt(i).Key);
            }
        }
    }

    private void OnBeginGame()
    {
        gameObject.SetActive(true);
        enabled = true;

        // Containers are rebuilt each round from the current difficulty, each starting delay taken
        // from its curve's value.
        fragSpawnTimes.Clear();
        CheckSpawnCurve(FragmentType.Add, GameManager.Instance.Difficulty.AddFragSpawnTime);
        CheckSpawnCurve(FragmentType.Chaos, GameManager.Instance.Difficulty.ChaosFragSpawnTime);
        CheckSpawnCurve(FragmentType.Defrag, GameManager.Instance.Difficulty.DefragFragSpawnTime);
        CheckSpawnCurve(FragmentType.Destroy, GameManager.Instance.Difficulty.DestroyFragSpawnTime);
        CheckSpawnCurve(FragmentType.Halt, GameManager.Instance.Difficulty.HaltFragSpawnTime);
        CheckSpawnCurve(FragmentType.Hide, GameManager.Instance.Difficulty.HideFragSpawnTime);
        CheckSpawnCurve(FragmentType.Overclock, GameManager.Instance.Difficulty.OverclockFragSpawnTime);
    }

    private void OnGameOver()
    {
        // Disabling stops Update's countdowns; coroutines keep running, and SpawnEntity's
        // isActiveAndEnabled check drops any spawn still in flight.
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
            Spawn(GetSpawnType());
    }
    public void Spawn(int count, float delayBetweenSpawns)
    {
        // Each fragment gets its own coroutine started now, offset by i * delayBetweenSpawns, so 3
        // fragments at 0.5 fire at 0, 0.5 and 1 second, each choosing its type when it fires; a
        // count of 1 or less goes through Spawn(int), and 0 or less spawns nothing.
        if (count > 1)
        {
            for (int i = 0; i < count; i++)
            {
                StartCoroutine(CR_DelayedSpawn(i * delayBetweenSpawns));
            }
        }
        else
            Spawn(count);
    }

    public void Spawn(FragmentType type)
    {
        // Lifetime is the difficulty's value scaled by a random 0.75 to 1.25, so a base of 8 gives
        // between 6 and 10.
        Spawn(type, SmartGridPosition(type), GameManager.Instance.Difficulty.GetFloatValue(GameManager.Instance.Difficulty.FragTimeToLive) * UnityEngine.Random.Range(0.75f, 1.25f));
    }
    public void Spawn(FragmentType type, Point2D gridPosition)
    {
        Spawn(type, gridPosition, GameManager.Instance.Difficulty.GetFloatValue(GameManager.Instance.Difficulty.FragTimeToLive) * UnityEngine.Random.Range(0.75f, 1.25f));
    }
    public void Spawn(FragmentType type, Point2D gridPosition, float ttl)
    {
        StartCoroutine(CR_Spawn(type, gridPosition, ttl));
    }

    private IEnumerator CR_Spawn(FragmentType type, Point2D gridPosition, float ttl)
    {
        // Recalculated at spawn start, before the warning, whether the spawn came from the timer
        // or a direct call.
        fragSpawnTimes[type].Recalculate();
        WarnNode(true, type, gridPosition);
        yield return new WaitForSeconds(SPAWN_WARNING_TIME);

        while (GameManager.Instance.IsPaused) yield return null;

        // The light goes off even when SpawnEntity then drops the spawn.
        WarnNode(false, type, gridPosition);
        SpawnEntity(type, gridPosition, ttl);
    }

    private IEnumerator CR_DelayedSpawn(float delay)
    {
        yield return new WaitForSeconds(delay);
        Spawn(GetSpawnType());
    }

    private void SpawnEntity(FragmentType type, Point2D gridPosition, float ttl)
    {
        if (!isActiveAndEnabled) return; // stop leaked Spawn call
        var frag = fragPools[type].GetNextInactive().GetComponent<Fragment>();
        // The fragment is tracked only if its own Spawn reports success.
        if (frag.Spawn(WorldManager.Instance.GridToPosition(gridPosition), ttl))
            activeFragments.Add(frag);
    }



    private void WarnNode(bool isOn, FragmentType type, Point2D gridPosition)
    {
        if (isOn)
            WorldManager.Instance.NodeLightOn(gridPosition, Fragment.GetActionColour(type));
        else
            WorldManager.Instance.NodeLightOff(gridPosition, Fragment.GetActionColour(type));
    }

    private FragmentType GetSpawnType()
    {
        // Picks the type with the smallest remaining delay, the one nearest its own timed spawn;
        // on a tie the later entry wins, as only a strictly smaller left value is kept. With no
        // containers registered Aggregate throws InvalidOperationException.
        return fragSpawnTimes.Aggregate((l, r) => l.Value.SpawnDelay < r.Value.SpawnDelay ? l : r).Key;
    }




    public void DespawnAll()
    {
        // Walking backward keeps unvisited indexes valid should Despawn remove the fragment from
        // this list through RemoveFromCurrent.
        for (int i = activeFragments.Count - 1; i >= 0; i--)
            activeFragments[i].Despawn(false);
    }

    public void RemoveFromCurrent(Fragment frag)
    {
        activeFragments.Remove(frag);
    }


    private Point2D SmartGridPosition(FragmentType type)
    {
        var opens = WorldManager.Instance.GetAvailableGridNodes();
        // With every node taken, any node is used.
        if (opens.Count == 0)
            return WorldManager.Instance.GetRandomGridIndex();

        switch (type)
        {
            case FragmentType.Chaos:
                // Chaos and destroy fragments are placed by their own classes beside a randomly
                // chosen enemy, using EnemyManager's occupied nodes.
                return FragChaos.GetSpawnPosition(opens, EnemyManager.Instance.OccupiedGridNodes());

            case FragmentType.Destroy:
                return FragDestroy.GetSpawnPosition(opens, EnemyManager.Instance.OccupiedGridNodes());

            default:
                // Other types land on a random open node.
                return opens[UnityEngine.Random.Range(0, opens.Count)];
        }
    }

    public List<Point2D> OccupiedGridNodes()
    {
        return activeFragments.Select(x => x.GridPosition).ToList();
    }

    #region Curve Handling
    private void CheckSpawnCurve(FragmentType type, SpawnCurve curve)
    {
        // A curve without a value gets no container, so that type never spawns on a timer and is
        // never chosen by GetSpawnType.
        if (curve.HasValue)
            fragSpawnTimes.Add(type, new SpawnContainer(curve, GameManager.Instance.Difficulty.GetFloatValue(curve)));
    }

    public void Reset()
    {
        for (int i = 0; i < fragPools.Count; i++)
        {
            fragPools.ElementAt(i).Value.ResetPoolSize();
        }
    }
    #endregion
}
