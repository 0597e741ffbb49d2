/*
 * Moves a pong ball by a fixed per-frame velocity and bends its path on hitting a paddle or an
 * enemy. The ball also kills any "Program" enemy it hits. The ball stays still until InitialMove
 * launches it upward at up to about 30° off vertical. The launch starts a once-per-second frustum
 * check that stops the ball and raises the static OnBallLost event when it leaves the view.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PongBall : MonoBehaviour
{
	/// <summary>
	/// 30° in radians, the bounce angle for a hit at the paddle's edge.
	/// </summary>
	private const float MAX_BOUNCE_ANGLE = Mathf.PI / 6.0f;

	private Transform _transform;
	private Collider _collider;
	private Animator _animator;

	public float BASE_SPEED;
	public float SPEED_INCREASE_ON_BOUNCE = 1.6f;
	private float currentSpeed;
	private Vector3 velocity;
	public Animator Animator { get { return _animator; } }

	public static System.Action OnBallLost = () => { };

	private void Awake()
	{
		_transform = GetComponent<Transform>();
		_collider = GetComponent<Collider>();
		_animator = GetComponent<Animator>();
		velocity = Vector3.zero;
	}

	private void Start()
	{
		// Keeps Update from running before InitialMove.
		enabled = false;
	}

	private void Update()
	{
		// Velocity is in units per frame, with no Time.deltaTime, so ball speed depends on frame
		// rate.
		_transform.position += velocity;
	}

	private void OnTriggerEnter(Collider other)
	{
		if(other.gameObject.tag == "PongPaddle")
		{
			Deflect(other);
		}
		else if(other.tag == "Program")
		{
			other.GetComponent<Enemy>().Kill();
			Deflect(other);
		}
	}

	public void InitialMove()
	{
		currentSpeed = BASE_SPEED;
		// The integer overload of Random.Range gives whole degrees from -30 to 29.
		velocity = Quaternion.Euler(0, 0, Random.Range(-30, 30)) * (Vector3.up * currentSpeed);
		StartCoroutine(CR_CheckBounds());
		enabled = true;
	}

	public void Bounce()
	{
		velocity.Scale(new Vector3(-1, 1, 1));
		_transform.position += velocity;
	}

	private void Deflect(Collider other)
	{
		currentSpeed += SPEED_INCREASE_ON_BOUNCE;
		float hitOffset = other.transform.position.x - _transform.position.x;
		if(Mathf.Abs(hitOffset) < 5)
		{
			// A near-center hit gets a random offset, so the ball does not return straight along
			// the vertical.
			hitOffset = Random.Range(-100.0f, 100.0f);
		}

		// The offset is divided by half the collider width: for a 200-wide paddle, a 50-unit
		// offset becomes 0.5, a 15° bounce. Offsets past the edge give angles above 30°.
		hitOffset = hitOffset / (other.bounds.size.x / 2.0f);
		float bounceAngle = hitOffset * MAX_BOUNCE_ANGLE;
		// A positive offset (other to the right of the ball) gives negative x velocity, and the y
		// sign flips to head back across the field.
		velocity = new Vector3(currentSpeed * -Mathf.Sin(bounceAngle), -Mathf.Sign(velocity.y) * currentSpeed * Mathf.Cos(bounceAngle), 0.0f);
	}

	private IEnumerator CR_CheckBounds()
	{
		// Checks only once per second, so the ball can travel up to a second of frames off screen
		// before it counts as lost.
		while(GeometryUtility.TestPlanesAABB(CameraManager.Instance.FrustrumPlanes, _collider.bounds))
		{
			yield return new WaitForSeconds(1.0f);
		}
		velocity = Vector3.zero;
		enabled = false;
		OnBallLost();
	}
}
