/*
 * Builds the store list once in Start: a subheading for each item category, followed by a node for
 * each of its items. On every Show it waits for the dialog's open animation, then animates the
 * nodes in one by one. Failed purchases or consumptions show an error label while the store is
 * open, and reopening hides it again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class StoreModal : ModalDialog
{
    public enum Intent
    {
        Default,
        Lives,
        Experience,
        Missions
    }

#pragma warning disable 0169
    [Space(10)]
    [SerializeField]
	private UILabel errorLabel;

	[SerializeField]
	private UIGrid grid;
	private UIScrollView scrollView;
	
	[SerializeField]
	private GameObject subheadingPrefab;

	[SerializeField]
	private GameObject storeItemPrefab;
#pragma warning restore 0169

	private readonly List<StoreItemNode> storeItems = new List<StoreItemNode>();

    protected override void Awake()
    {
        base.Awake();
        scrollView = grid.GetComponent<UIScrollView>();
        StoreManager.OnConsumptionFailed += OnConsumptionFailed;
        StoreManager.OnPurchaseFailed += OnConsumptionFailed;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        grid.Reposition();
        errorLabel.gameObject.SetActive(false);
    }

    protected override void Start()
	{
        // Groups StoreManager.Items by category into lists; a category with no items gets no key
        // and so no subheading.
        Dictionary<StoreItem.ItemCategory, List<StoreItem>> itemsByCategory = 
			StoreManager.Items.GroupBy(storeItem => storeItem.Category, (storeItem) => storeItem)
			.Select(item => item).ToDictionary(x => x.Key, x => x.ToList());
		
		for (int i = 0; i < itemsByCategory.Keys.Count; ++i)
		{
			GameObject subheading = NGUITools.AddChild(grid.gameObject, subheadingPrefab);
			subheading.GetComponentInChildren<UILabel>().text = "::" + itemsByCategory.Keys.ElementAt(i).ToString().ToUpper();
			
			for (int j = 0; j < itemsByCategory[itemsByCategory.Keys.ElementAt(i)].Count; ++j)
			{
				StoreItem item = itemsByCategory[itemsByCategory.Keys.ElementAt(i)][j];

				GameObject itemGameObject = NGUITools.AddChild(grid.gameObject, storeItemPrefab);
				// Each node passes drags to the grid's scroll view, so dragging on an item scrolls
				// the list.
				itemGameObject.GetComponent<UIDragScrollView>().scrollView = scrollView;

			    this.storeItems.Add(itemGameObject.GetComponent<StoreItemNode>());
				this.storeItems.Last().SetValues(item);
			}
		}

		// Asks the grid to lay out the new children on its next update.
		grid.repositionNow = true;
	}

	protected override void OnDisable()
	{
	}

    private void OnConsumptionFailed()
	{
		if (isActiveAndEnabled)
		{
		    errorLabel.gameObject.SetActive(true);
		    tapToDismiss.GetComponent<UILabel>().text = string.Empty;
		}
	}

    public override void Show(string title = "", string description = "")
	{
		Show(Intent.Default);
	}

	public void Show(Intent intent)
	{
		base.Show(string.Empty, string.Empty);
		StartCoroutine(CR_AnimateIn());
	}

	private IEnumerator CR_AnimateIn()
	{
		while (IsAnimating)
			yield return null;

		for (int i = 0; i < storeItems.Count; ++i)
		{
			storeItems[i].AnimateIn();
            // Staggers items 0.05 s apart, so ten items take about half a second to all start.
            yield return new WaitForSeconds(0.05f);
        }
	}
}
