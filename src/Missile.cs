/*
 * Moves a missile straight along a fixed direction and reacts to what it hits. The missile starts
 * inactive, and Spawn places it, points it and switches it on. A hit on the player ends the game
 * unless the player is invulnerable. A hit on either the player or a "Program" object makes it
 * explode, killing nearby enemies on the grid, and then plays a one-second despawn. The missile
 * also turns itself off once its collider is outside the camera frustum.
 */
using UnityEngine;
using System.Collections;

public class Missile : MonoBehaviour
{
	public float moveSpeed;
	private Transform _transform;
	private Collider _collider;
	private Vector3 velocity;

	private void Awake()
	{
		_transform = GetComponent<Transform>();
		_collider = GetComponent<Collider>();
		// Starts hidden until Spawn activates it.
		gameObject.SetActive(false);
	}

	private void Update()
	{
		// The factor 60 scales speed per frame at 60 fps: moveSpeed 10 moves 10 units per frame at
		// that rate and the same distance per second at any frame rate.
		_transform.position += velocity * moveSpeed * Time.deltaTime * 60.0f;
	}

	private void OnTriggerEnter(Collider other)
	{
		if(other.tag == "Player")
		{
			if(!GameManager.Instance.Player.IsInvulnerable)
			{
				GameManager.Instance.GameOver(false);
			}
			Explode();
			StartCoroutine(CR_Despawn());
		}
		else if(other.tag == "Program")
		{
			Explode();
			StartCoroutine(CR_Despawn());
			GPGManager.UnlockAchievement("ACHIEVEMENT_ID_MISSILE");
		}
	}

	private void OnTriggerExit()
	{
		// Deactivates only once the collider bounds lie fully outside the camera frustum, not
		// simply on leaving another trigger.
		if(!GeometryUtility.TestPlanesAABB(CameraManager.Instance.FrustrumPlanes, _collider.bounds))
		{
			gameObject.SetActive(false);
		}
	}

	public void Spawn(Vector3 position, Vector2 velocity)
	{
		_transform.position = position;
		if(position.x > 0)
		{
			// A missile starting on the right (x > 0) is rotated 90° and one on the left -90°, to
			// match the direction it flies.
			_transform.rotation = Quaternion.Euler(0, 0, 90);
		}
		else
		{
			_transform.rotation = Quaternion.Euler(0, 0, -90);
		}
		this.velocity = velocity;
		// Turns the collider back on, since CR_Despawn turns it off after a hit.
		_collider.enabled = true;
		gameObject.SetActive(true);
	}

	private void Explode()
	{
		Point2D explodeNode = WorldManager.Instance.PositionToGrid(_transform.position);
		// Kills each active enemy whose grid cell lies within one step on both axes, a 3×3 block
		// around the explosion. Walking backward keeps the remaining indices valid if Kill removes
		// entries from the list.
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
		CameraManager.Instance.Shake(0.9f, true);
	}

	private IEnumerator CR_Despawn()
	{
		GetComponent<Animator>().SetTrigger("trigDestroy");
		// Stopping the missile keeps it at the explosion while the destroy animation plays, and
		// turning its collider off keeps anything touching it then from exploding it again.
		velocity = Vector2.zero;
		_collider.enabled = false;
		yield return new WaitForSeconds(1.0f);
		gameObject.SetActive(false);
	}
}
