/*
 * A collectible ring that takes an available grid cell when enabled, marks that cell occupied and
 * counts down a lifetime scaled by difficulty. Touching the player scores and collects it, while a
 * timeout or a game over despawns it uncollected. Either way OnDespawn reports the outcome, the
 * animator plays the matching trigger, and the object is destroyed a second later, when OnDestroy
 * frees the cell.
 */
using UnityEngine;
using System.Collections;

public class SonicRing : MonoBehaviour
{
    public static System.Action<bool> OnDespawn = delegate { };

    public int ScoreValue;

    private Transform _transform;
    private Animator _animator;
    private Collider _collider;
    private float timeToLive;
    private Point2D gridPosition;

    private void Awake()
    {
        _transform = GetComponent<Transform>();
        _animator = GetComponent<Animator>();
        _collider = GetComponent<Collider>();
    }

    private void OnEnable()
    {
        gridPosition = WorldManager.Instance.GetAvailableGridIndex();
        _transform.position = WorldManager.Instance.GridToPosition(gridPosition);
        WorldManager.Instance.AddOccupiedNodes(new Point2D[] { gridPosition });

        // The difficulty's fragment time to live is scaled by a random factor from 0.8 to 1.2, so
        // a base of 10 gives 8 to 12 seconds.
        timeToLive = GameManager.Instance.Difficulty.GetFloatValue(GameManager.Instance.Difficulty.FragTimeToLive) * Random.Range(0.8F, 1.2F);
    }

    private void Start()
    {
        GameManager.OnGameOver += OnGameOver;
    }

    private void Update()
    {
        timeToLive -= Time.deltaTime;
        if (timeToLive < 0)
            Despawn(false);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            // Score is shown at the grid cell taken in OnEnable.
            GameManager.Instance.AddScore(ScoreValue, gridPosition);
            Despawn(true);
        }
        else if (other.tag == "Program")
        {
            other.GetComponent<Enemy>().Despawn(true);
        }
    }

    private void OnDestroy()
    {
        WorldManager.Instance.RemoveOccupiedNodes(new Point2D[] { gridPosition });
        GameManager.OnGameOver -= OnGameOver;
    }

    private void OnGameOver()
    {
        Despawn(false);
    }

    public void Despawn(bool isCollected)
    {
        OnDespawn(isCollected);
        // Resetting timeToLive to 5 keeps Update from calling Despawn again during the one-second
        // wait before destruction.
        timeToLive = 5;
        _animator.SetTrigger(isCollected ? "isCollect" : "isDead");
        _collider.enabled = false;
        StartCoroutine(CR_Despawn());
    }

    private IEnumerator CR_Despawn()
    {
        yield return new WaitForSeconds(1);
        Destroy(gameObject);
    }
}
