/*
 * Runs a timed hazard that appears on a free grid cell, drifts across the grid and pulls in any
 * fragment or program that enters its trigger, despawning it once close. Begin places the hole and
 * schedules the drift; both Update and the drift's finish call End, which stops every coroutine
 * and the tween. The lifetime field is shared state: Begin reads zero as a fresh start, and Start
 * and End reset it so the next Begin counts as fresh.
 */
using System.Collections;
using UnityEngine;

public class BlackHoleGlitch : Glitch
{
	[SerializeField]
	protected float duration = 30.0f;
	
	/// <summary>
	/// Seconds since the last Begin; zero marks a hole that is not running or has just started.
	/// </summary>
	protected float lifetime = 0.0f;
	[SerializeField]
	private float moveSpeed = 0.0f;

	protected Transform _transform;

	protected override void Awake()
	{
		Type = GlitchType.DivideByZero;
		_transform = GetComponent<Transform>();
		base.Awake();
	}

	private void Start()
	{
		lifetime = 0.0f;
	}

	private void Update()
	{
		lifetime += Time.deltaTime;
		// The timeout works even when the drift tween no longer ends the hole, as after a
		// re-trigger.
		if (lifetime > duration)
			End();
	}

	private void OnTriggerEnter (Collider other)
	{
		if (other.tag.Equals("Fragment"))
		{
			Fragment f = other.GetComponent<Fragment>();
			// Objects already in the Dying state are skipped, so a fragment or program on its way
			// out is not pulled.
			if (f.State != FragmentState.Dying)
				StartCoroutine(CR_DestroyFragment(f));
		}
		else if (other.tag.Equals("Program"))
		{
			Enemy e = other.GetComponent<Enemy>();
			if (e.State != EnemyState.Dying)
				StartCoroutine(CR_DestroyProgram(e));
		}
	}
	
	public override void Begin()
	{
		base.Begin();
		
		// A lifetime of 0 means a fresh start. A Begin that re-triggers an active hole only resets
		// its timer and does not move it; its tween then no longer ends it, so Update ends it a
		// full duration later.
		if (lifetime == 0.0f)
		{
			Point2D gridPos = WorldManager.Instance.GetAvailableGridIndex();
			_transform.localPosition = WorldManager.Instance.GridToPosition(gridPos) + new Vector3(0.0f, 0.0f, 30.0f);
			
			Point2D targetGridPos = gridPos;
			// Steps diagonally, wrapping at the grid edges, until the target's squared distance
			// from the start exceeds 11; the walk is capped at the larger grid side, so if no cell
			// passes the test the last stepped cell is used.
			for (int i = 0; i < Mathf.Max(WorldManager.Instance.GridWidth, WorldManager.Instance.GridHeight); i++)
			{
				targetGridPos.x = (targetGridPos.x + 1) % WorldManager.Instance.GridWidth;
				targetGridPos.y = (targetGridPos.y + 1) % WorldManager.Instance.GridHeight;
				
				if ((gridPos - targetGridPos).sqrMagnitude > 11f)
					break;
			}
			
			// The drift starts after 1.5 seconds and lasts duration minus 1.5 seconds, so with the
			// default 30 it arrives at the 30 second mark and its finish calls End.
			StartCoroutine(CR_Tween(WorldManager.Instance.GridToPosition(targetGridPos) + new Vector3(0.0f, 0.0f, 30.0f)));
			
			XAudioEngine.Instance.FXSkip(0.5f);
			XAudioEngine.Instance.Play("sfx/world/world_glitch_divideByZero_spawn");
		}
		else
		{
			TweenPosition tp = GetComponent<TweenPosition>();
			if (tp != null)
				tp.onFinished.Clear();
		}
		
		lifetime = 0.0f;
	}
	
	public override void End()
	{
		lifetime = 0.0f;
		// Cancels the delayed drift start and any pull still in progress, so none of them act
		// after End.
		StopAllCoroutines();
		TweenPosition tp = GetComponent<TweenPosition>();
		if (tp != null)
			tp.enabled = false;
		
		base.End();
	}
	
	private IEnumerator CR_Tween (Vector3 destination)
	{
		yield return new WaitForSeconds(1.5f);
		
		TweenPosition tp = TweenPosition.Begin(gameObject, duration - 1.5f, destination);
		tp.ignoreTimeScale = false;
		tp.AddOnFinished(End);
	}

	private IEnumerator CR_DestroyFragment (Fragment f)
	{
		f.GetComponent<Animator>().SetTrigger("trigBlackhole");
		// Moves the fragment up to 15 units per frame toward the hole until its squared distance
		// is 1000 or less (about 31.6 units), then removes it at once with no despawn delay.
		while ((_transform.localPosition - f.transform.position).sqrMagnitude > 1000f)
		{
			f.transform.position = Vector3.MoveTowards (f.transform.position, _transform.localPosition, 15.0f);
			yield return null;
		}
		
		f.DespawnImmediate();
	}

	private IEnumerator CR_DestroyProgram (Enemy e)
	{
		// Halts the program before the pull, which then works as in the fragment case.
		e.SetHalt(true);
		e.GetComponent<Animator>().SetTrigger("trigBlackhole");
		while ((_transform.localPosition - e.transform.position).sqrMagnitude > 1000f)
		{
			e.transform.position = Vector3.MoveTowards (e.transform.position, _transform.localPosition, 15.0f);
			yield return null;
		}
		
		e.DespawnImmediate();
	}
}
