/*
 * Enables the achievements and leaderboards buttons when GPGManager reports a sign-in and disables
 * them on sign-out. Its public methods change the life count directly.
 */
using UnityEngine;
using System.Collections;

public class HomeController : MonoBehaviour 
{
	[SerializeField]
	UIXButton	achievementsButton,
	leaderboardsButton;

	void Awake()
	{
		// Registered in Awake, so the buttons follow sign-in changes even while this object is
		// disabled.
		GPGManager.OnSignIn 				+= OnGoogleSignIn;
		GPGManager.OnSignOut 				+= OnGoogleSignOut;
	}

	void OnGoogleSignIn()
	{
		achievementsButton.Enable();
		leaderboardsButton.Enable();
	}

	void OnGoogleSignOut()
	{
		achievementsButton.Disable();
		leaderboardsButton.Disable();
	}



	IEnumerator CR_WriteToConsole()
	{
		yield return new WaitForSeconds(1f);

		yield return new WaitForSeconds(1f);
	}

	public void ForceLivesUp()
	{
		LifeManager.Instance.Lives++;
	}

	public void ForceLivesDown()
	{
		LifeManager.Instance.Lives--;
	}

	public void ForceNoLives()
	{
		LifeManager.Instance.Lives = 0;
	}
}
