/*
 * Offers ways to get more lives once the player has run out: the store, a rewarded video or a wait
 * timer, showing how many lives the video and the wait grant. While enabled, it closes itself when
 * lives arrive by any of three routes. These are a finished ad in the lives-refill zone, a
 * consumed store item in the Lives category, or a change that leaves more than zero lives.
 */
using UnityEngine;

public class OutOfLivesModal : ModalDialog
{
	#pragma warning disable 0169
	[SerializeField]
	private UILabel videoLivesRewarded;
	
	[SerializeField]
	private UILabel waitLivesRewarded;

	[SerializeField]
	private UIXButton buyMoreButton;

	[SerializeField]
	private UIXButton watchVideoButton;

	[SerializeField]
	private UIXButton waitButton;
	#pragma warning restore 0169
	
	protected override void Awake()
	{
		// Scale is zeroed before base.Awake, so the base setup starts with the box collapsed.
		dialogBox.transform.localScale = Vector3.zero;

        base.Awake();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        AdManager.OnAdFinished += OnAdFinished;
        StoreManager.OnConsumptionSucceeded += OnItemConsumed;
        LifeManager.OnLivesChanged += OnLivesChanged;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        AdManager.OnAdFinished -= OnAdFinished;
        StoreManager.OnConsumptionSucceeded -= OnItemConsumed;
        LifeManager.OnLivesChanged -= OnLivesChanged;
    }

    private void OnAdFinished(string lastZonePlayed)
    {
        if (lastZonePlayed == "lives-refill")
        {
            Hide();
            // Only ads in the lives-refill zone count; each one bumps the saved total, which is
            // then sent with the analytics event.
            Core.Instance.SaveManager.TotalLifeAdsConsumed++;
            GAManager.NewEvent("ad:lives:consumed");
            GAManager.NewEvent("ad:lives:consumed:total", Core.Instance.SaveManager.TotalLifeAdsConsumed);
        }
    }

	private void OnItemConsumed(StoreItem purchase)
	{
		if (purchase.Category == StoreItem.ItemCategory.Lives)
			Hide();
	}

	private void OnLivesChanged(int lives)
	{
		if (lives > 0)
			Hide();
	}

    public override void Show(string title = "", string description = "")
	{
		base.Show(string.Empty, string.Empty);

		titleLabel.text = string.IsNullOrEmpty(title) ? Localization.Get("game_out-of-lives") : title;
		titleLabel.color = UIManager.Instance.UI_COLORS[UIManager.UIColor.RED];
        videoLivesRewarded.text = LifeManager.Instance.LivesAwardedForAd.ToString("D2");
        waitLivesRewarded.text = LifeManager.Instance.LivesAwardedForWait.ToString("D2");
        
		buyMoreButton.Enable();
		watchVideoButton.Enable();
		waitButton.Enable();
	}

    public override void Hide()
	{
		// Buttons are disabled only if the dialog is open; base.Hide runs either way.
		if (IsActive)
		{
			buyMoreButton.Disable();
			watchVideoButton.Disable();
			waitButton.Disable();
		}

		base.Hide();
	}
	
	public void ShowStore()
	{
		UIManager.Instance.ShowStore(StoreModal.Intent.Lives);
	}
}
