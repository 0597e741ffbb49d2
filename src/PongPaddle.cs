/*
 * Moves a paddle along x toward its Target, slower the farther away the target is, and bounces the
 * player off it on contact.
 */
using UnityEngine;

public class PongPaddle : MonoBehaviour
{
	private const float MAX_MOVE_SPEED = 18.0f;
	private Transform _transform;
	private Animator _animator;

	public Transform Target;
	public Animator Animator { get { return _animator; } }

	private void Awake()
	{
		_transform = GetComponent<Transform>();
		_animator = GetComponent<Animator>();
	}

	private void Update()
	{
		// Speed falls linearly with distance: 18 units per frame at distance 0, 9 at 960, and 0 at
		// 1920 or more.
		float moveSpeed = MAX_MOVE_SPEED * Mathf.Clamp((1.0f - (Vector3.Distance(_transform.position, Target.position) / 1920.0f)), 0.0f, 1.0f);
		// x stays within ±400, and y and z stay fixed.
		_transform.position = new Vector3(Mathf.Clamp(Mathf.MoveTowards(_transform.position.x, Target.position.x, moveSpeed), -400.0f, 400.0f), _transform.position.y, _transform.position.z);
	}

	private void OnTriggerEnter(Collider other)
	{
		if(other.tag == "Player")
		{
			other.GetComponent<ThePlayer>().Bounce();
		}
	}
}
