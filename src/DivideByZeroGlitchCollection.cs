/*
 * Shows one randomly chosen child object per Begin; Awake hides all children, and End hides the
 * same child through the stored selectedIndex.
 */
using UnityEngine;

public class DivideByZeroGlitchCollection : DivideByZeroGlitch
{
	[SerializeField]
	private GameObject[] children;

	private int selectedIndex = 0;

	protected override void Awake()
	{
		base.Awake();

		for (int i = 0; i < children.Length; i++)
			children[i].SetActive(false);
	}

	public override void Begin()
	{
		base.Begin ();

		selectedIndex = Random.Range(0, children.Length);
		children[selectedIndex].SetActive(true);
	}

	public override void End()
	{
		children[selectedIndex].SetActive(false);

		base.End ();
	}
}
