/*
 * Runs a ghost round: one Blinky is created at Begin and spawned at the center node after a
 * warning light. Each of its deaths triggers a respawn delay that counts only unpaused time, until
 * numSpawns deaths end the event and unlock an achievement. The static Blinky.OnDeath handler is
 * added in Begin and removed in End.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PacmanEvent : GlitchEvent
{
	[SerializeField]
	private GameObject blinkyPrefab;
	private Blinky blinky;

	[SerializeField]
	private int numSpawns;
	private int deaths;
	[SerializeField]
	private float respawnDelay;

	public PacmanEvent() : base() { }

	protected override void Awake()
	{
		Type = GlitchEventType.PacMan;
		base.Awake();
	}

	private void OnBlinkyDied()
	{
		deaths++;
		// With numSpawns = 3 the ghost appears three times, and the third death ends the event.
		if(deaths < numSpawns)
		{
			StartCoroutine(CR_RespawnGhost());
		}
		else
		{
			End();
			GPGManager.UnlockAchievement("ACHIEVEMENT_ID_PACMAN");
		}
	}

	public override bool Begin()
	{
		if(base.Begin())
		{
			deaths = 0;
			Blinky.OnDeath += OnBlinkyDied;
			// One ghost object is reused for every respawn and destroyed only in End.
			blinky = Instantiate(blinkyPrefab).GetComponent<Blinky>();
			StartCoroutine(CR_SpawnGhost());
			return true;
		}
		return false;
	}

	public override bool End()
	{
		if(base.End())
		{
			Destroy(blinky.gameObject);
			Blinky.OnDeath -= OnBlinkyDied;

			return true;
		}
		return false;
	}

	// Coroutines
	private IEnumerator CR_SpawnGhost()
	{
		WorldManager.Instance.NodeLightOn(WorldManager.Instance.CenterNode.Index, EnemyManager.Instance.WarnColor);
		// The warning color stays lit for the full warning time and any pause after it, and goes
		// off just before the ghost appears.
		yield return new WaitForSeconds(EnemyManager.Instance.SPAWN_WARNING_TIME);
		while(GameManager.Instance.IsPaused)
		{
			yield return null;
		}
		WorldManager.Instance.NodeLightOff(WorldManager.Instance.CenterNode.Index, EnemyManager.Instance.WarnColor);
		blinky.Spawn(WorldManager.Instance.CenterNode.Position);
	}

	private IEnumerator CR_RespawnGhost()
	{
		float timer = 0.0f;
		while(timer < respawnDelay)
		{
			// Time spent paused does not count toward respawnDelay.
			if(!GameManager.Instance.IsPaused)
			{
				timer += Time.deltaTime;
			}
			yield return null;
		}
		StartCoroutine(CR_SpawnGhost());
	}
}
