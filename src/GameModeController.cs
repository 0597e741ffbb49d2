/*
 * Switches between game-mode panels and starts a round in the chosen mode. gameModePanels is
 * indexed by the integer value of GameMode, so the panel order must match the enum. SelectGameMode
 * records a new choice and restarts CR_Fade. CR_Fade hides every panel, fades the selected one in,
 * and only then updates the title. BeginGame checks lives and passes UIManager a RoundInfo built
 * for the current mode.
 */
using UnityEngine;
using System.Collections;

[RequireComponent (typeof(UIPanel))]
public class GameModeController : MonoBehaviour 
{
	private GameMode selectedGameMode;

	public TitleWidget title;

	public UIPanel[] gameModePanels;



	void Awake() 
	{
		// Awake hides every panel and defaults to Infinite, so the fade started in Start reveals
		// the Infinite panel.
		selectedGameMode = GameMode.Infinite;

		for (int i = 0; i < gameModePanels.Length; i++)
		{
			gameModePanels[i].gameObject.SetActive(false);
		}
	}

	void OnEnable() 
	{
		// Passing the mode already stored makes SelectGameMode return at its equality check, so on
		// first enable the visible fade comes from Start.
		SelectGameMode(selectedGameMode);
	}

	void Start() 
	{
		StartCoroutine(CR_Fade(0.5f));
	}

	public void BeginGame() 
	{
		// With no lives left, the out-of-lives modal and a bad-tap sound replace the round start.
		if (LifeManager.Instance.Lives == 0) 
		{
			UIManager.Instance.OutOfLivesModal.Show(string.Empty, string.Empty);
			XAudioEngine.Instance.Play("sfx/ui/ui_badTap");
			return;
		}
			
		switch (selectedGameMode) 
		{
			case GameMode.Infinite:

				UIManager.Instance.BeginGame(RoundInfo.InfiniteMode());

				XAudioEngine.Instance.Play("sfx/ui/ui_beginGame_infinite");

				break;
				
			case GameMode.Iteration:
				
				// The level comes from the static selection kept by the Iteration panel.
				UIManager.Instance.BeginGame(RoundInfo.IterationMode(GMIteration.SelectedLevel));

				XAudioEngine.Instance.Play("sfx/ui/ui_beginGame_infinite");
								
				break;

			case GameMode.Recursion:

				break;
		}
	}

	public void SelectGameMode(GameMode selection) 
	{
		// While inactive, the call is ignored entirely and the selection is not stored either.
		if (!isActiveAndEnabled)
			return;
		
		if (selectedGameMode == selection)
			return;
		
		selectedGameMode = selection;
		
		// A fade still running for the previous mode is stopped, so only the new one writes the panels.
		StopAllCoroutines ();
		StartCoroutine (CR_Fade (0.5f));
	}

	IEnumerator CR_Fade(float duration) 
	{
		for (int i = 0; i < gameModePanels.Length; i++) 
		{
			gameModePanels[i].alpha = 0f;
			gameModePanels[i].gameObject.SetActive(false);
		}
		
		gameModePanels[(int)selectedGameMode].gameObject.SetActive(true);

		// t grows by deltaTime / duration each frame, e.g. with 0.5 s at 60 fps about 30 frames.
		// The loop exits before t reaches exactly 1, so alpha is set to 1 afterwards.
		for (float t = 0; t < 1f; t += Time.deltaTime / duration) 
		{
			gameModePanels[(int)selectedGameMode].alpha = Mathf.Lerp(0f, 1f, t);
			yield return null;
		}

		gameModePanels[(int)selectedGameMode].alpha = 1f;
		
		// The title changes only once the fade completes; a fade stopped by a new selection never
		// writes it.
		title.UpdateText(selectedGameMode.ToString().ToUpper());
		title.UpdateInfo(0, "GM::" + selectedGameMode.ToString().ToUpper());
	}
}
