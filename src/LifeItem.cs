using UnityEngine;

/// <summary>
/// A consumable that grants LivesRewarded lives. The item ID is passed along with the lives.
/// </summary>
public class LifeItem : StoreItem
{
	/// <summary>
	/// Initializes a new instance of the <see cref="LifeItem"/> class.
	/// </summary>
	/// <param name="id">The identifier.</param>
	/// <param name="lives">The lives.</param>
	public LifeItem(string id, string localizationKey, string spriteName, int lives)
		: base(id, localizationKey, spriteName, ItemType.Consumable)
	{
		LivesRewarded = lives;
		Category = ItemCategory.Lives;
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="LifeItem"/> class.
	/// </summary>
	/// <param name="id">The identifier.</param>
	/// <param name="lives">The lives.</param>
	public LifeItem(string id, string localizationKey, string spriteName, string description, int lives)
		: base(id, localizationKey, spriteName, description, ItemType.Consumable)
	{
		LivesRewarded = lives;
		Category = ItemCategory.Lives;
	}

	public int LivesRewarded { get; private set; }

	/// <summary>
	/// Purchases the specified identifier.
	/// </summary>
	public override void Purchase()
	{
		// Consumables never set IsPurchased in the base, so repeat purchases keep granting lives.
		base.Purchase();

		LifeManager.Instance.PurchaseLives(LivesRewarded, ID);
	}
}
