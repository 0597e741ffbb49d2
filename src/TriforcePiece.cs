/*
 * A single collectible piece that takes an available grid cell on enable, marks it occupied and
 * lives for the difficulty's fragment lifetime, scaled by 0.8 to 1.2, plus one second. Player
 * contact scores and collects it, while a timeout or a game over despawns it uncollected. Despawn
 * reports the outcome through OnDespawn, plays the matching animator trigger, disables the
 * collider and destroys the object after a second. OnDestroy then frees the cell and unsubscribes.
 */
using UnityEngine;
using System.Collections;

public class TriforcePiece : MonoBehaviour
{
    public int ScoreValue;

    public static System.Action<bool> OnDespawn = delegate { };

    private Transform _transform;
    private Collider _collider;
    private Animator _animator;
    private float timeToLive;
    private Point2D gridPosition;

    private void Awake()
    {
        _transform = GetComponent<Transform>();
        _collider = GetComponent<Collider>();
        _animator = GetComponent<Animator>();
    }

    private void Start()
    {
        GameManager.OnGameOver += OnGameOver;
    }

    private void OnEnable()
    {
        gridPosition = WorldManager.Instance.GetAvailableGridIndex();
        _transform.position = WorldManager.Instance.GridToPosition(gridPosition);
        WorldManager.Instance.AddOccupiedNodes(new Point2D[] { gridPosition });

        // With a base of 10, the lifetime falls between 9 and 13 seconds.
        timeToLive = GameManager.Instance.Difficulty.GetFloatValue(GameManager.Instance.Difficulty.FragTimeToLive) * Random.Range(0.8F, 1.2F) + 1;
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
            // Score is shown at the cell chosen in OnEnable, not at the piece's current position.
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

    public void Despawn(bool wasCollected)
    {
        OnDespawn(wasCollected);
        // Setting timeToLive to 5 stops Update from despawning the piece again before the delayed
        // Destroy.
        timeToLive = 5;
        _animator.SetTrigger(wasCollected ? "isCollect" : "isDead");
        _collider.enabled = false;
        StartCoroutine(CR_Despawn());
    }

    private IEnumerator CR_Despawn()
    {
        yield return new WaitForSeconds(1);
        Destroy(gameObject);
    }
}
