/*
 * Runs one end of a linked portal pair. A player entering is moved to the partner portal, which
 * plays its exit animation, adds 8 to the multiplier and turns its collider off for 0.4 seconds.
 * That keeps the arriving player from being sent straight back. Enemies entering are despawned.
 * Despawn disables the collider, plays a closing animation and destroys the object after one
 * second.
 */
using UnityEngine;
using System.Collections;

public class Portal : MonoBehaviour
{
	private Transform _transform;
	private Collider _collider;
	private Animator _animator;
	/// <summary>
	/// Must be set before the player touches this portal, since OnTriggerEnter uses it without a
	/// check.
	/// </summary>
	public Portal AlternatePortal { get; set; }

	private void Awake()
	{
		_transform = GetComponent<Transform>();
		_collider = GetComponent<Collider>();
		_animator = GetComponent<Animator>();
	}

	private void OnEnable()
	{
		// A newly enabled portal ignores collisions for its first 0.4 seconds.
		StartCoroutine(CR_ReEnableCollider());
	}

	private void OnTriggerEnter(Collider other)
	{
		if(other.tag == "Player")
		{
			_animator.SetTrigger("trigIn");
			// Passes the offset between the two portals, then the partner sets the player's
			// position exactly onto itself.
			other.GetComponent<ThePlayer>().Teleport(AlternatePortal.transform.position - _transform.position);
			AlternatePortal.Teleport(other.gameObject);
		}
		else if(other.tag == "Program")
		{
			other.GetComponent<Enemy>().Despawn(false);
		}
	}

	public void Teleport(GameObject go)
	{
		_animator.SetTrigger("trigOut");
		go.transform.position = _transform.position;
		GameManager.Instance.AddToMultiplier(8);
		StartCoroutine(CR_ReEnableCollider());
	}

	private IEnumerator CR_ReEnableCollider()
	{
		_collider.enabled = false;
		yield return new WaitForSeconds(0.4f);
		_collider.enabled = true;
	}

	public void Despawn()
	{
		StartCoroutine(CR_Despawn());
	}

	private IEnumerator CR_Despawn()
	{
		_collider.enabled = false;
		_animator.SetTrigger("trigFin");
		yield return new WaitForSeconds(1.0f);
		Destroy(gameObject);
	}
}
