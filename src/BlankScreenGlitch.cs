using System.Collections;
using UnityEngine;

public class BlankScreenGlitch : Glitch
{
	[SerializeField]
	protected float duration = 5.0f;
	
	protected float lifetime = 0.0f;

	private float baseFarClipPlane;

	protected override void Awake()
	{
		Type = GlitchType.BlankScreen;
		base.Awake();
	}

	public override void Begin()
	{
		base.Begin();
		lifetime = 0.0f;
		baseFarClipPlane = Camera.main.farClipPlane;
		// The far plane is moved right up to the near plane, so the camera shows almost nothing.
		// End puts back the value saved here.
		Camera.main.farClipPlane = Camera.main.nearClipPlane + 0.1f;

		StartCoroutine(CR_Despawn());
	}

	public override void End()
	{
		Camera.main.farClipPlane = baseFarClipPlane;
		base.End();
	}

	private IEnumerator CR_Despawn()
	{
		yield return new WaitForSeconds(duration);
		
		End();
	}
}
