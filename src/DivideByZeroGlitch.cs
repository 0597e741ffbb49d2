/*
 * Runs a timed hazard that is placed at a grid position chosen by spawnLocation when it begins.
 * Begin sets the position, plays the spawn sound, resets lifetime and then calls the base Begin;
 * Update counts lifetime up and calls End once it passes duration.
 */
using UnityEngine;
using Vectrosity;

public class DivideByZeroGlitch : Glitch
{
	[SerializeField]
	private GlitchLocation spawnLocation;
	[SerializeField]
	protected float duration = 30.0f;
	
	protected float lifetime = 0.0f;

	protected Transform _transform;

	protected override void Awake()
	{
		Type = GlitchType.DivideByZero;
		_transform = GetComponent<Transform>();
		base.Awake();
	}

	private void Update()
	{
		// Lifetime is reset in Begin, so a repeated Begin restarts the full duration.
		lifetime += Time.deltaTime;
		if (lifetime > duration)
			End();
	}
	
	public override void Begin()
	{
		switch (spawnLocation)
		{
		case GlitchLocation.Random:
			_transform.localPosition = WorldManager.Instance.GridToPosition(WorldManager.Instance.GetRandomGridIndex());
			break;
			
		case GlitchLocation.CenterX:
			// Random.Range with ints excludes the maximum, so any row can be picked here. The CenterY
			// case below does the same with the columns.
			_transform.localPosition = WorldManager.Instance.GetNode(WorldManager.Instance.CenterNode.Index.x, Random.Range(0, WorldManager.Instance.GridHeight)).Position;
			break;
			
		case GlitchLocation.CenterY:
			_transform.localPosition = WorldManager.Instance.GetNode(Random.Range(0, WorldManager.Instance.GridWidth), WorldManager.Instance.CenterNode.Index.y).Position;
			break;

		case GlitchLocation.Center:
			_transform.localPosition = WorldManager.Instance.CenterNode.Position;
			break;
		}

		// The sound is played on every Begin, including one that re-triggers an active glitch.
		XAudioEngine.Instance.FXSkip(0.5f);
		XAudioEngine.Instance.Play("sfx/world/world_glitch_divideByZero_spawn");
		lifetime = 0.0f;
		base.Begin();
	}
	
	public override void End()
	{
		base.End();
	}
}
