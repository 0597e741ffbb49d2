/*
 * Spawns a single mushroom with a small camera shake and listens to the static Mushroom.OnDespawn
 * event. Only a despawn that was not a collection, such as a timeout or game over, ends the event
 * and removes the listener.
 */
using UnityEngine;

public class MushroomEvent : GlitchEvent
{
	[SerializeField]
	private GameObject mushroomPrefab;

	public MushroomEvent() : base() { }

	protected override void Awake()
	{
		Type = GlitchEventType.Mushroom;
		base.Awake();
	}

	private void OnMushroomDespawn(bool wasCollected)
	{
		if(!wasCollected)
		{
			End();
		}
	}

	public override bool Begin()
	{
		if(base.Begin())
		{
			Mushroom.OnDespawn += OnMushroomDespawn;
			Instantiate(mushroomPrefab);
			CameraManager.Instance.Shake(0.15f, true);
			return true;
		}
		return false;
	}

	public override bool End()
	{
		if(base.End())
		{
			Mushroom.OnDespawn -= OnMushroomDespawn;

			return true;
		}
		return false;
	}
}
