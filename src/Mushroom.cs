/*
 * Runs a collectible that appears at the grid's center node, marks that node occupied, and expires
 * after lifetime seconds. The player touching it triggers a 3×3 grid blast that kills enemies,
 * activates the player's mushroom effect, adds score and unlocks an achievement. Enemies and
 * fragments that touch it are removed instead. Every removal path goes through Despawn, which
 * reports through OnDespawn and plays an animation. The object is destroyed half a second later,
 * which frees the node and drops the game-over subscription.
 */
using UnityEngine;
using System.Collections;

public class Mushroom : MonoBehaviour
{
	public int ScoreValue;
	public float lifetime;
	private float timeToLive;
	private Point2D gridPosition;
	private Animator _animator;

	public static System.Action<bool> OnDespawn = (a) => { };

	private void Awake()
	{
		_animator = GetComponent<Animator>();
	}

	private void OnEnable()
	{
		// OnEnable runs before Start, so gridPosition is already set when Start marks the node
		// occupied.
		gridPosition = WorldManager.Instance.CenterNode.Index;
		transform.position = WorldManager.Instance.GridToPosition(gridPosition);
		timeToLive = lifetime;
	}

	private void Start()
	{
		GameManager.OnGameOver += OnGameOver;
		WorldManager.Instance.AddOccupiedNodes(gridPosition);
	}

	private void Update()
	{
		timeToLive -= Time.deltaTime;
		// With lifetime 8 the mushroom expires as "not collected" on the first frame after 8
		// seconds.
		if(timeToLive < 0.0f)
		{
			Despawn(false);
		}
	}

	private void OnTriggerEnter(Collider other)
	{
		if(other.tag == "Player")
		{
			Point2D explodeNode = WorldManager.Instance.PositionToGrid(transform.position);
			// Same 3×3 blast as the missile explosion: each enemy within one cell on both axes is
			// killed.
			for(int i = EnemyManager.Instance.ActiveEnemies.Count - 1; i >= 0; i--)
			{
				if(Mathf.Abs(EnemyManager.Instance.ActiveEnemies[i].GridPosition.x - explodeNode.x) < 2)
				{
					if(Mathf.Abs(EnemyManager.Instance.ActiveEnemies[i].GridPosition.y - explodeNode.y) < 2)
					{
						EnemyManager.Instance.ActiveEnemies[i].Kill();
					}
				}
			}
			GameManager.Instance.Player.ActivateMushroom();
			GameManager.Instance.AddScore(ScoreValue, transform.position);
			Despawn(true);
			GPGManager.UnlockAchievement("ACHIEVEMENT_ID_MUSHROOM");
		}
		else if(other.tag == "Program")
		{
			other.GetComponent<Enemy>().Despawn(true);
		}
		else if(other.tag == "Fragment")
		{
			other.GetComponent<Fragment>().ForceDestroy();
		}
	}

	private void OnDestroy()
	{
		WorldManager.Instance.RemoveOccupiedNodes(gridPosition);
		GameManager.OnGameOver -= OnGameOver;
	}

	private void OnGameOver()
	{
		Despawn(false);
	}

	public void Despawn(bool wasCollected)
	{
		OnDespawn(wasCollected);
		// Resets the timer to 5 seconds so Update does not call Despawn again during the
		// 0.5-second wait before destruction.
		timeToLive = 5.0f;
		_animator.SetTrigger(wasCollected ? "isCollect" : "isDead");
		// Turning the collider off stops a second pickup or collision during the despawn
		// animation.
		GetComponent<Collider>().enabled = false;
		StartCoroutine(CR_Despawn());
	}

	private IEnumerator CR_Despawn()
	{
		yield return new WaitForSeconds(0.5f);
		Destroy(gameObject);
	}
}
