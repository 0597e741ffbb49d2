using UnityEngine;

/// <summary>
/// Base store item. Only OneTime and Subscription items are marked purchased, and after that
/// further Purchase calls return early in the base.
/// </summary>
public class StoreItem
{
	public enum ItemType { OneTime, Consumable, Subscription }
	public enum ItemCategory { Lives, Experience, Missions }

	public StoreItem(string id, string localizationKey, string spriteName, ItemType type)
	{
		ID = id;
		LocalizationKey = localizationKey;
		SpriteName = spriteName;
		Type = type;
	}
	public StoreItem(string id, string localizationKey, string spriteName, string description, ItemType type)
	{
		ID = id;
		LocalizationKey = localizationKey;
		SpriteName = spriteName;
		Description = description;
		Type = type;
	}

	public string ID { get; private set; }
	public string LocalizationKey { get; private set; }
	public string Description { get; private set; }
	public float Price { get; private set; }
	public string FormattedPrice { get; private set; }
	public ItemType Type { get; private set; }
	public ItemCategory Category { get; protected set; }

	public bool IsPurchased { get; set; }
	public string SpriteName { get; private set; }

	#region Manager
	/// <summary>
	/// Purchases the specified identifier.
	/// </summary>
	public virtual void Purchase()
	{
		// Subclasses still run their reward after base.Purchase returns, so this early return does
		// not stop them.
		if (IsPurchased)
		{
			return;
		}

		if (Type != ItemType.Consumable)
		{
			IsPurchased = true;
		}
	}

	/// <summary>
	/// Sets the price.
	/// </summary>
	/// <param name="price">The price.</param>
	public void SetPrice(string price)
	{
		FormattedPrice = price;

		// The first character is dropped as a currency symbol, and the rest is parsed with the
		// current culture. For example, "$0.99" gives 0.99.
		Price = float.Parse(price.Substring(1));
	}
	#endregion

	/// <summary>
	/// Determines whether this instance is locked.
	/// </summary>
	/// <returns>
	///   <c>true</c> if this instance is locked; otherwise, <c>false</c>.
	/// </returns>
	public virtual bool IsLocked()
	{
		// If IAPs aren't supported, and we have purchased the item
		// lock it to prevent confusion in the Store UI
		return !StoreManager.IsIAPSupported && IsPurchased;
	}
}
