/*
 * Exposes a completion label and skip button to the inspector; Awake is empty.
 */
using UnityEngine;

public class GMTutorial : MonoBehaviour 
{
	[SerializeField]
	UILabel completion;

	[SerializeField]
	UIXButton skip;

	void Awake()
	{

	}
}
