/*
 * Displays one store entry. SetValues binds a StoreItem, names the GameObject after its ID, and
 * paints the labels and sprites as locked or available. OnEnable drops the entry to zero alpha and
 * repaints it; AnimateIn fades it in. A click subscribes to the store's purchase results and
 * requests a purchase by the GameObject name. The first result to arrive removes both handlers,
 * and a success also dismisses the store modal.
 */
using UnityEngine;

public class StoreItemNode : MonoBehaviour
{
    [SerializeField] UILabel itemName;
    [SerializeField] UILabel description;
    [SerializeField] UILabel price;
    [SerializeField] UISprite icon;

    [SerializeField] UISprite[] colouredSprites;

    UIWidget _widget;
    /// <summary>
    /// Declared with new because it hides the inherited Component.collider member.
    /// </summary>
    new Collider collider;

    StoreItem item;

    void Awake()
    {
        collider = GetComponent<Collider>();
        _widget = GetComponent<UIWidget>();
    }

    void OnEnable()
    {
        _widget.alpha = 0;
        // Repaints on every enable so lock changes since the last showing appear. item is null
        // before SetValues, in which case nothing is painted.
        CheckForLockedState();
    }

    void Start()
    {
        EventDelegate.Add(GetComponent<UIEventTrigger>().onClick, Click);
    }

    void OnPurchaseSucceeded(StoreItem item)
    {
        UIManager.Instance.StoreModal.Dismiss();
        StoreManager.OnPurchaseSucceeded -= OnPurchaseSucceeded;
        StoreManager.OnPurchaseFailed -= OnPurchaseFailed;
    }

    void OnPurchaseFailed()
    {
        StoreManager.OnPurchaseSucceeded -= OnPurchaseSucceeded;
        StoreManager.OnPurchaseFailed -= OnPurchaseFailed;
    }

    public void SetValues(StoreItem _item)
    {
        this.item = _item;
        // The GameObject name carries the item ID, which Click passes to PurchaseItem.
        this.name = item.ID;
        this.itemName.text = item.LocalizationKey;
        this.icon.spriteName = item.SpriteName;

        CheckForLockedState();
    }

    void CheckForLockedState()
    {
        if(item != null)
        {
            if(item.IsLocked())
            {
                // Disabling the collider stops clicks, so a locked entry cannot start a purchase.
                collider.enabled = false;

                itemName.color = description.color = price.color = UIManager.Instance.UI_COLORS[UIManager.UIColor.RED];
                description.gameObject.SetActive(true);
                description.text = "ITEM LOCKED";
                description.transform.localScale = Vector3.one;
                price.text = "-";

                for (int i = 0; i < colouredSprites.Length; i++)
                {
                    colouredSprites[i].color = UIManager.Instance.UI_COLORS[UIManager.UIColor.RED];
                }
            }
            else
            {
                collider.enabled = true;

                itemName.color = price.color = UIManager.Instance.UI_COLORS[0];
                description.color = UIManager.Instance.UI_COLORS[1];
                price.text = item.FormattedPrice;

                if (!string.IsNullOrEmpty(item.Description))
                {
                    description.text = item.Description;
                    description.transform.localScale = Vector3.one;
                }
                else
                {
                    // With no description, the label is squashed to almost zero height rather than
                    // deactivated; the locked branch sets it back to full scale.
                    description.transform.localScale = new Vector3(1, 0.001f, 1);
                }

                for (int i = 0; i < colouredSprites.Length; i++)
                {
                    colouredSprites[i].color = UIManager.Instance.UI_COLORS[1];
                }
            }

            // Applied last, replacing the raw key that SetValues wrote with its localized text.
            this.itemName.text = Localization.Get(this.item.LocalizationKey);
        }
    }

    void Click()
    {
        // The handlers are attached per click and removed by whichever result handler runs.
        StoreManager.OnPurchaseSucceeded += OnPurchaseSucceeded;
        StoreManager.OnPurchaseFailed += OnPurchaseFailed;
        StoreManager.PurchaseItem(this.name);
    }

    public void AnimateIn()
    {
        // Fades from the zero alpha set in OnEnable to fully opaque over 0.3 s.
        TweenAlpha.Begin(gameObject, 0.3f, 1f);
    }
}
