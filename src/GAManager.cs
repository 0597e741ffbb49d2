using UnityEngine;
using GameAnalyticsSDK;

/// <summary>
/// Forwards analytics events to GameAnalytics only in non-debug builds; debug builds log or drop
/// them.
/// </summary>
public class GAManager : MonoBehaviour
{
	[SerializeField]
	private GameObject gaObject;
	static GAManager instance = null;

	// Game Instance Singleton
	public static GAManager Instance
	{
		get
		{
			return instance;
		}
	}

	/// <summary>
	/// The first instance wins; later copies destroy their whole GameObject.
	/// </summary>
	void Awake()
	{
		if(instance != null && instance!=this)
		{
			Destroy(this.gameObject);
			return;
		}

		instance = this;

		// disable in debug
		if (Debug.isDebugBuild) {
			// Deactivating the SDK object stops its own setup in debug builds, matching the static
			// methods that skip sending.
			gaObject.SetActive (false);
		}
	}

	public static void NewEvent(string eventName)
	{
		// Design events are dropped silently in debug builds, unlike the other event types, which
		// are logged.
		if (Debug.isDebugBuild) {
			return;
		} else {
			GameAnalytics.NewDesignEvent (eventName);
		}
	}

	public static void NewEvent(string eventName, float eventValue) {
		if (Debug.isDebugBuild) {
			return;
		} else {
			GameAnalytics.NewDesignEvent (eventName, eventValue);
		}
	}


	// Purhase event - representing purchase flow A to Z
	// Currency - use ISO 4217 codes
	// Amount - The amount of the purchase (positive only; no refunds)
	// ItemType - item type
	// ItemID - item name
	// CartType - where in the game was the purchase made from

	public static void NewBusinessEvent(string currency, int amount, string itemType, string itemID, string cartType)
	{
		if (Debug.isDebugBuild) {
			Debug.Log ("[GAManager]::Received business event: " + itemID);
		} else {
			GameAnalytics.NewBusinessEvent (currency, amount, itemType, itemID, cartType);
		}
	}

	public static void NewAndroidBusinessEvent(string currency, int amount, string itemType, string itemID, string cartType, string receipt, string signature)
	{
		if (Debug.isDebugBuild) {
			Debug.Log ("[GAManager]::Received Android business event: " + itemID);
		} else {
			GameAnalytics.NewBusinessEventGooglePlay(currency, amount, itemType, itemID, cartType, receipt, signature);
		}
	}

	/// <summary>
	/// Nothing is sent to GameAnalytics in any build; debug builds only log.
	/// </summary>
	public static void NewIOSBusinessEvent(string currency, int amount, string itemType, string itemID, string cartType, string receipt)
	{
		if (Debug.isDebugBuild) {
			Debug.Log ("[GAManager]::Received iOS business event: " + itemID);
		}
	}

	// Resource event
	// FlowType - purchase or payout
	// Currency - the name of the in-game soft currency
	// Amount - the amount of the transaction
	// ItemType - the item type
	// ItemID - the item name

	public static void NewResourceEvent(GA_Resource.GAResourceFlowType flowType, string currency, int amount, string itemType, string itemID) {
		if (Debug.isDebugBuild) {
			Debug.Log ("[GAManager]::Received resource event: " + itemID);
		} else {
			GameAnalytics.NewResourceEvent (flowType, currency, amount, itemType, itemID);
		}
	}

	public static void NewErrorEvent(GA_Error.GAErrorSeverity severity, string errorMessage)
	{
		if (Debug.isDebugBuild) {
			Debug.Log ("[GAManager]::Received error event: " + errorMessage);
		} else {
			GameAnalytics.NewErrorEvent (severity, errorMessage);
		}
	}
}
