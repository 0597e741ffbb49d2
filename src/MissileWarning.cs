/*
 * Shows a warning marker that follows the player's height for warningTime seconds. It then plays
 * an "imminent" animation for half a second, waits out any pause, and reports its final position
 * through the static OnComplete event before hiding itself. The marker starts inactive and is
 * reused through Spawn.
 */
using UnityEngine;
using System.Collections;

public class MissileWarning : MonoBehaviour
{
	public float maxMoveSpeed;
	public float warningTime;
	private float lifetime;
	private Transform _transform;
	private Animator _animator;

	/// <summary>
	/// Starts as an empty delegate, so invoking it with no subscribers is still valid.
	/// </summary>
	public static System.Action<Vector3> OnComplete = (a) => { };

	private void Awake()
	{
		_transform = GetComponent<Transform>();
		_animator = GetComponent<Animator>();
		gameObject.SetActive(false);
	}

	private void Update()
	{
		// Moves at most maxMoveSpeed units per frame toward the player's y, independent of frame
		// time, and keeps x fixed.
		_transform.position = new Vector3(_transform.position.x, Mathf.MoveTowards(_transform.position.y, GameManager.Instance.Player.Position.y, maxMoveSpeed), _transform.position.z);
		lifetime += Time.deltaTime;
		if(lifetime > warningTime)
		{
			// Runs only once per warning, because CR_Complete disables this component right away
			// and stops Update.
			StartCoroutine(CR_Complete());
		}
	}

	public void Spawn(Vector3 position)
	{
		gameObject.SetActive(true);
		enabled = true;
		_transform.position = position;
		if(position.x < 0)
		{
			// Only the left side has a trigger, so a marker at x ≥ 0 keeps its default animation
			// state.
			_animator.SetTrigger("trigLeft");
		}
		lifetime = 0;
	}

	private IEnumerator CR_Complete()
	{
		enabled = false;
		_animator.SetTrigger("trigImminent");
		yield return new WaitForSeconds(0.5f);
		while(GameManager.Instance.IsPaused)
		{
			yield return null;
		}
		OnComplete(_transform.position);
		gameObject.SetActive(false);
	}
}
