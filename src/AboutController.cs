/*
 * Exposes a title widget and three buttons to the inspector; Awake is empty.
 */
using UnityEngine;

public class AboutController : MonoBehaviour 
{
	public TitleWidget title;

	public UIXButton	facebookButton,
						twitterButton,
						googleButton;

	void Awake()
	{

	}
}
