/*
 * Runs a pooled pickup that lives for a set time on the grid. Spawn activates it, sets its time to
 * live and hooks the GameManager pause, resume, game over and exit events; Update counts the time
 * down and plays the death animation in the last second. Despawn marks it Dying, takes it out of
 * FragManager's current list and deactivates it after DespawnTime, while Deactivate unhooks the
 * events and hides it. Being collected by the player fires the static OnCollect event, which the
 * game manager uses for scoring. Static tables share a rarity weight and an action colour per
 * fragment type.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Fragment : MonoBehaviour
{
	public delegate void CollectDelegate (Fragment fragment);
	public static event CollectDelegate OnCollect = delegate (Fragment a) {};

	private static Dictionary<FragmentType, Color> actionColours = new Dictionary<FragmentType, Color>();
	private static Dictionary<FragmentType, float> fragmentRarities = new Dictionary<FragmentType, float>();

	public int ScoreValue = 0;
	public float DespawnTime = 0.5f;
	public Color ActionColor;

	protected Transform _transform;
	protected Animator _animator;
	protected float ttl = 0.0f;
	protected float timeLastSpawned = 0.0f;
	private bool isDying;

	public Point2D GridPosition { get { return WorldManager.Instance.PositionToGrid(_transform.position); } }
	public FragmentType Type { get; protected set; }
	public FragmentState State { get; protected set; }
	public bool IsSpawned { get { return State != FragmentState.Inactive; } }
	/// <summary>
	/// Seconds since the last spawn, or -1 while the fragment is inactive.
	/// </summary>
	public float Age { get { return IsSpawned ? Time.time - timeLastSpawned : -1f; } }

	#region initialisation
	protected virtual void Awake ()
	{
		_transform = GetComponent<Transform>();
		_animator = GetComponent<Animator>();

		// Kept at -1 until the first spawn.
		timeLastSpawned = -1f;

		State = FragmentState.Inactive;
		// Starts hidden so it waits in the pool until Spawn is called.
		gameObject.SetActive(false);
	}
	
	protected virtual void Start()
	{
		// Runs for every instance, but only the first colour set for a type is kept.
		SetActionColour(Type, ActionColor);
	}
	#endregion

	protected virtual void Update ()
	{
		if (State == FragmentState.Active)
		{
			// Because pausing disables this component, the countdown freezes while the game is
			// paused.
			ttl -= Time.smoothDeltaTime;
			if (ttl < 1.0f)
			{
				// The flag makes the death trigger fire only once per spawn, even though this
				// branch runs each frame in the last second.
				if (!isDying)
				{
					isDying = true;
					_animator.SetTrigger("trigDead");
				}
				
				if (ttl < 0.0f)
					Despawn(false);
			}
		}
	}

	private void OnTriggerEnter (Collider other)
	{
		// A Dying fragment ignores contacts, so it can't be collected or destroyed twice.
		if (State == FragmentState.Active)
		{
			if (other.tag.Equals("Player"))
			{
				_animator.SetTrigger("trigCollect");
				Collect();
			}
			else if (other.tag.Equals("Program"))
			{
				_animator.SetTrigger("trigDestroy");
				Despawn(false);
			}
		}
	}

	protected virtual void OnPause()
	{
		enabled = false;
	}

	protected virtual void OnResume()
	{
		enabled = true;
	}

	private void OnGameOver()
	{
		Despawn(false);
	}

	private void OnGameExit()
	{
		DespawnImmediate();
	}

	public static float GetRarity (FragmentType type)
	{
		// Returns the type's weight as a share of all weights: with weights 1 and 3 the types get
		// 0.25 and 0.75. An unregistered type gets 0.
		return fragmentRarities.ContainsKey(type) ? (fragmentRarities[type] / fragmentRarities.Values.Sum()) : 0f;
	}
	
	public static void SetRarity (FragmentType type, float rarity)
	{
		// The first weight set for a type is kept; later calls for that type are ignored.
		if (!fragmentRarities.ContainsKey(type))
			fragmentRarities.Add(type, rarity);
	}

	public static Color GetActionColour (FragmentType type)
	{
		// A type with no registered colour gets a fixed default colour.
		return actionColours.ContainsKey(type) ? actionColours[type] : new Color(0.18f, 0.67f, 0.95f, 0.7f);
	}
	
	protected static void SetActionColour (FragmentType type, Color colour)
	{
		if (!actionColours.ContainsKey(type))
			actionColours.Add(type, colour);
	}

	#region spawning and despawning

	public virtual bool Spawn (Vector3 worldPosition, float lifetime)
	{
		// Refused while Active or Dying, so the event hooks below are added only once per spawn;
		// Deactivate removes them.
		if (IsSpawned)
			return false;
		
		else
		{
			gameObject.SetActive(true);
			enabled = true;

			State = FragmentState.Active;
			timeLastSpawned = Time.time;
			isDying = false;

			_transform.position = worldPosition;
			ttl = lifetime;

			GameManager.OnPause += OnPause;
			GameManager.OnResume += OnResume;
			GameManager.OnGameOver += OnGameOver;
			GameManager.OnGameExit += OnGameExit;
			XAudioEngine.Instance.Play("sfx/frag/frag_spawn");
			return true;
		}
	}

	public virtual bool Despawn (bool fromPlayer)
	{
		// Refusing when already Dying means OnCollect fires at most once per spawn.
		if (!IsSpawned || State == FragmentState.Dying)
			return false;
		
		else
		{
			if (fromPlayer)
				OnCollect(this);
			
			State = FragmentState.Dying;
			FragManager.Instance.RemoveFromCurrent(this);
			StartCoroutine(CR_Despawn(DespawnTime));
			return true;
		}
	}

	public bool DespawnImmediate()
	{
		// Unlike Despawn, this also works on a Dying fragment and removes it at once.
		FragManager.Instance.RemoveFromCurrent(this);
		
		return Deactivate();
	}

	protected IEnumerator CR_Despawn (float delay)
	{
		yield return new WaitForSeconds(delay);
		
		Deactivate();
	}

	private bool Deactivate()
	{
		if (!IsSpawned)
			return false;

		else
		{
			// Stops a pending delayed deactivation so it can't run after the fragment is reused.
			StopAllCoroutines();
			
			State = FragmentState.Inactive;
			GameManager.OnPause -= OnPause;
			GameManager.OnResume -= OnResume;
			GameManager.OnGameOver -= OnGameOver;
			GameManager.OnGameExit -= OnGameExit;
			
			gameObject.SetActive(false);
			
			return true;
		}
	}
	#endregion

	#region collecting and destroying
	public virtual void Collect()
	{
		Despawn(true);
	}

	public void ForceDestroy()
	{
		// The destroy animation plays only for an Active fragment, so Dying or inactive ones are
		// left alone.
		if (IsSpawned && State != FragmentState.Dying)
		{
			_animator.SetTrigger("trigDestroy");
			Despawn(false);
		}
	}
	#endregion
}
