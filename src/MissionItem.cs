/*
 * A consumable store item whose purchase, after the base handling, force-completes the mission at
 * the index given to its constructor.
 */
using UnityEngine;

public class MissionItem : StoreItem
{
	int index;

	public MissionItem(string id, string localizationKey, string spriteName, int _index)
		: base(id, localizationKey, spriteName, ItemType.Consumable)
	{
		index = _index;
		Category = ItemCategory.Missions;
	}
	public MissionItem(string id, string localizationKey, string spriteName, string description, int _index)
		: base(id, localizationKey, spriteName, description, ItemType.Consumable)
	{
		index = _index;
		Category = ItemCategory.Missions;
	}

	public override void Purchase()
	{
		// Consumables never get IsPurchased set, so each purchase reaches ForceCompleteMission.
		base.Purchase();

		MissionManager.Instance.ForceCompleteMission(index);
	}
}
