using UnityEngine;

/// <summary>
/// A consumable that sets a timed experience multiplier when bought.
/// </summary>
public class ExpItem : StoreItem
{
	/// <summary>
	/// Initializes a new instance of the <see cref="ExpItem"/> class.
	/// </summary>
	/// <param name="id">The identifier.</param>
	public ExpItem(string id, string localizationKey, string spriteName, float multiplier, System.TimeSpan duration)
		: base(id, localizationKey, spriteName, ItemType.Consumable)
	{
		Multiplier = multiplier;
		Duration = duration;
		Category = ItemCategory.Experience;
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="ExpItem"/> class.
	/// </summary>
	/// <param name="id">The identifier.</param>
	public ExpItem(string id, string localizationKey, string spriteName, string description, float multiplier, System.TimeSpan duration)
		: base(id, localizationKey, spriteName, description, ItemType.Consumable)
	{
		Multiplier = multiplier;
		Duration = duration;
		Category = ItemCategory.Experience;
	}

	public float Multiplier { get; private set; }
	public System.TimeSpan Duration { get; private set; }

	public override void Purchase()
	{
		base.Purchase();

		ExpManager.Instance.SetExpMultiplier(Multiplier, Duration);
	}

	public override bool IsLocked()
	{
		// Exists a better item
		if (ExpManager.Instance.ExpMultiplier > Multiplier)
		{
			return true;
		}
		// Is active.
		if (ExpManager.Instance.TimeOfExpBoostExpiry > System.DateTime.Now.Add(Duration))
		{
			return true;
		}

		return base.IsLocked();
	}
}
