/*
 * Runs a missile round: a warning marker appears at one screen edge and, when it completes, a
 * missile is launched from past that edge across the screen. Begin creates one MissileWarning and
 * one Missile and reuses them for every shot. It also subscribes to the static
 * MissileWarning.OnComplete event, and End unsubscribes. Each completed warning fires the missile
 * and schedules the next warning three seconds later. After missilesToSpawn warnings have fired,
 * the event waits for the last missile to go inactive and then ends itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class JetpackJoyrideEvent : GlitchEvent
{
	public GameObject missileWarningPrefab;
	private MissileWarning missileWarning;
	public GameObject missilePrefab;
	private Missile missile;
	public int missilesToSpawn;
	private int warnings;

	public JetpackJoyrideEvent() : base() { }

	protected override void Awake()
	{
		Type = GlitchEventType.Missile;
		base.Awake();
	}

	/// <summary>
	/// The missile starts 100 units beyond the warning on the warning's own side and flies toward
	/// the other side; a warning at x = 460 launches from x = 560 moving in -x.
	/// </summary>
	private void OnWarningComplete(Vector3 position)
	{
		if(position.x > 0)
		{
			missile.Spawn(position + new Vector3(100, 0, 0), new Vector2(-1, 0));
		}
		else
		{
			missile.Spawn(position - new Vector3(100, 0, 0), new Vector2(1, 0));
		}
		// warnings counts fired missiles, so with missilesToSpawn = 3 it reaches 1, 2 and 3, and
		// the third count sends CR_SpawnMissileWarning to its ending branch.
		warnings++;
		StartCoroutine(CR_SpawnMissileWarning());
	}

	public override bool Begin()
	{
		if(base.Begin())
		{
			warnings = 0;
			missileWarning = Instantiate(missileWarningPrefab).GetComponent<MissileWarning>();
			missile = Instantiate(missilePrefab).GetComponent<Missile>();
			// The warning goes to a random side, offset 80 units in from the screen edge (±460 for
			// a width of 1080), at the player's current height.
			missileWarning.Spawn(new Vector3((UIManager.Instance.ScreenSize.x / 2 - 80) * (Random.Range(0.0f, 1.0f) > 0.5f ? -1 : 1), GameManager.Instance.Player.Position.y, 0));
			MissileWarning.OnComplete += OnWarningComplete;
			return true;
		}
		return false;
	}

	public override bool End()
	{
		if(base.End())
		{
			Destroy(missile.gameObject);
			Destroy(missileWarning.gameObject);
			MissileWarning.OnComplete -= OnWarningComplete;
			return true;
		}
		return false;
	}

	private IEnumerator CR_SpawnMissileWarning()
	{
		yield return new WaitForSeconds(3.0f);
		if(warnings < missilesToSpawn)
		{
			missileWarning.Spawn(new Vector3((UIManager.Instance.ScreenSize.x / 2 - 80) * (Random.Range(0.0f, 1.0f) > 0.5f ? -1 : 1), GameManager.Instance.Player.Position.y, 0));
		}
		else
		{
			// Ends only once the final missile has left the view or finished its despawn, so End
			// does not destroy it in mid-flight.
			while(missile.isActiveAndEnabled)
			{
				yield return null;
			}
			End();
		}
	}
}
