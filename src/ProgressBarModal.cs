/*
 * Runs the experience progress screen after a game. It borrows the sector module from the
 * game-over view and asks it to show the current experience. It then presents any content unlocked
 * along the way before offering a rating prompt or a more-XP button. Unlocks of glitches, events
 * and levels are collected into a static list from Awake onwards. Hide clears that list and
 * returns the sector to the game-over controller. Tap-to-dismiss stays off until those steps
 * finish or an XP purchase completes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ProgressBarModal : ModalDialog
{
	#pragma warning disable 0169
	[SerializeField]
	private SectorModule sector;
	
	public Transform gameOverController;

	public UIWidget progressBarContainer;
	
	[SerializeField]
	private UIXButton wantMoreXpButton;

	[SerializeField]
	private GameObject ratingWidget;

	[SerializeField]
	private GameModeSelector gameModeSelector;
    #pragma warning restore 0169
    private ContentUnlockWidget contentWidget;

    /// <summary>
    /// Static, so all instances share it; it fills as unlock events fire and is emptied only by
    /// Hide while the dialog is open.
    /// </summary>
    private static readonly List<ContentUnlock> contentUnlocks = new List<ContentUnlock>();

    protected override void Awake()
    {
        base.Awake();
        contentWidget = dialogBox.GetComponent<ContentUnlockWidget>();
        ratingWidget.SetActive(false);
        StoreManager.OnConsumptionSucceeded += OnItemConsumed;
        Glitch.OnUnlock += OnGlitchUnlock;
        GlitchEvent.OnUnlock += OnEventUnlock;
        LevelContainer.OnUnlock += OnLevelUnlock;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        SectorModule.OnFinishedUpdating += OnFinishedUpdating;
    }

    protected override void OnDisable()
    {
        SectorModule.OnFinishedUpdating -= OnFinishedUpdating;
    }

    private void OnFinishedUpdating(bool isNewLevel)
    {
        // Unlock cards appear only when the bar reached a new level and something was unlocked;
        // otherwise it goes straight to the rating check.
        if (isNewLevel && contentUnlocks.Count > 0)
        {
            StartCoroutine(CR_AnimateDialogBox());
        }
        else
        {
            EvaluateRatingStatus();
        }
    }

    private void OnGlitchUnlock(Glitch glitch)
    {
        contentUnlocks.Add(new ContentUnlock(glitch.glitchName, glitch.spriteName, false));
    }

    private void OnEventUnlock(GlitchEvent glitchEvent)
    {
        contentUnlocks.Add(new ContentUnlock(glitchEvent.eventName, glitchEvent.spriteName, true));
    }

    private void OnLevelUnlock(int levelNumber)
    {
        contentUnlocks.Add(new ContentUnlock(levelNumber));
    }

    private void OnItemConsumed(StoreItem purchase)
	{
		if (purchase.Category == StoreItem.ItemCategory.Experience)
		{
		    if (!IsActive)
                Show();
            
		    StartCoroutine(CR_UpgradeProgressBar());
		}
	}
	
	public override void Show(string title = "", string description = "")
	{
		base.Show(string.Empty, string.Empty);
		isTapToDismiss = false;

		dialogBox.gameObject.SetActive(false);
		sector.gameObject.SetActive(false);
		// The sector is deactivated around each reparent so its OnDisable and OnEnable run under
		// the new parent.
		sector.transform.parent = progressBarContainer.transform;
		sector.gameObject.SetActive(true);
		StartCoroutine(CR_UpdateProgressBar());
	}

	public override void Hide()
	{
		if (IsActive)
		{
			sector.gameObject.SetActive(false);
			sector.transform.parent = gameOverController;
			sector.gameObject.SetActive(true);
			wantMoreXpButton.Disable();
			ratingWidget.SetActive(false);
            contentUnlocks.Clear();
        }

		base.Hide();
	}

	private IEnumerator CR_UpdateProgressBar()
	{
		yield return new WaitForSeconds(0.5f);
		sector.UpdateProgress(ExpManager.Instance.Experience);
	}

    private IEnumerator CR_AnimateDialogBox()
    {
        for (int i = 0; i < contentUnlocks.Count; ++i)
        {
            // The first card appears at once; each later one waits for a touch, and every card
            // waits for the widget to report ready.
            if (i > 0)
                while (Input.touchCount == 0)
                    yield return null;

            contentWidget.Show(contentUnlocks[i]);

            while (!contentWidget.IsReady)
                yield return null;
        }

        EvaluateRatingStatus();
    }

    private void EvaluateRatingStatus()
    {
        // Example: an unrated app at level 8 shows the rating widget, while level 9 enables the
        // more-XP button instead.
        if (!Core.Instance.SaveManager.HasRatedApp && ExpManager.Instance.Level % 4 == 0)
            ratingWidget.SetActive(true);
        else
            wantMoreXpButton.Enable();

        isTapToDismiss = true;
    }

	public void ShowStore()
	{
	    UIManager.Instance.ShowStore(StoreModal.Intent.Experience);
	}

	private IEnumerator CR_UpgradeProgressBar()
	{
		while (IsAnimating)
			yield return null;

		isTapToDismiss = true;
		tapToDismiss.gameObject.SetActive(true);
	}

    public void GoToNewLevel()
	{
		Hide();
		UIManager.Instance.InGame.Exit();
        // Invoke finds the method by name, so renaming SelectIterationMode breaks this delayed
        // call.
        Invoke("SelectIterationMode", 1);
	}

	private void SelectIterationMode()
	{
		gameModeSelector.SelectGameMode(GameMode.Iteration);
	}
}
