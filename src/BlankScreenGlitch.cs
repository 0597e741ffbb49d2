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
		// A Begin while the screen is already blank keeps the far plane saved by the first one.
		if (!gameObject.activeSelf)
			baseFarClipPlane = Camera.main.farClipPlane;
		base.Begin();
		lifetime = 0.0f;
		// The far plane is moved right up to the near plane, so the camera shows almost nothing.
		// End puts back the value saved above.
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
