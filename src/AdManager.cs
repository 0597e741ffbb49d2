using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using Vectrosity;
using Common.Advertising;

/// <summary>
/// Manages all video advertisements provided by various ad services.
/// </summary>
public class AdManager : MonoBehaviour {

	public delegate void AdStartedDelegate();
	/// <summary>
	/// Starting with an empty handler lets the event be raised without a null check.
	/// </summary>
	public static event AdStartedDelegate OnAdStarted = delegate { };

	public delegate void AdFinishedDelegate(string lastZonePlayed);
	public static event AdFinishedDelegate OnAdFinished = delegate { };

	// Singleton instance and property
	private static AdManager instance = null;
	public static AdManager Instance { get { return instance; } }

	private static AdColonyHelper adColony;
	private static UnityAdsHelper unityAds;
	private static Dictionary<string, ZoneMap> zones = new Dictionary<string, ZoneMap>();

	public static Dictionary<string, ZoneMap> Zones { get { return zones; } }
	public static string LastZonePlayed { get; private set; }

	void Awake() {
				
		// If the singleton hasn't been initialized yet, do it now
		if (instance != null && instance != this) {
			// A second AdManager, such as one in a later scene, is destroyed, so only the first
			// instance creates the helpers.
			Destroy(gameObject);
			return;
		}
		instance = this;

		// Initialize our ad helpers
		adColony = new AdColonyHelper("YOUR_ADCOLONY_APP_ID", string.Empty, "version:1.0.0,store:google");
		unityAds = new UnityAdsHelper("YOUR_UNITY_ADS_GAME_ID", string.Empty);
	}

	void Start() {
		// Keeps the manager alive across scene loads; Awake removes any copy a new scene brings.
		DontDestroyOnLoad(gameObject);
	}

	// Shows a Video Ad with the specified zone key
	public static void Show(string zoneKey, bool offerV4VCBeforePlay = false, bool showPopupAfter = false) {

		// Get the ZoneMap object from the specified zone key
		ZoneMap map = GetZoneByKey(zoneKey);

		// AdColony is tried first, and Unity Ads only if AdColony did not start and the key has a
		// Unity zone. An unknown key skips both and shows the no-ads notice.
		bool isShowing = false;
		
		// If the current map has a ZoneAdColony object, try to show the video with AdColony
		if (map != null && map.AdColonyZone != null)
			isShowing = adColony.ShowAd(zoneKey, AdFinished, AdStarted);

		// If we weren't able to trigger an ad with AdColony, try UnityAds
		if (isShowing == false && map != null && map.UnityAdZone != null)
			isShowing = unityAds.ShowAd(zoneKey, AdFinished);
		
		// Did we play a video
		if (isShowing) {

			// Set only once an advert has started, and read by AdFinished to tell listeners which
			// zone ended.
			LastZonePlayed = zoneKey;

		} else {

			UIManager.Instance.NoAdsModal.Show(string.Empty, string.Empty);
			UnityEngine.Debug.LogWarning("[AdManager]::No ads were shown");

		}
	}
	
	// Adds a new zone to play videos on
	public static void AddZone(string key, AdColonyHelper.Zone zone) {

		// Keys are lowercased everywhere, so lookups ignore case.
		key = key.ToLower();

		if (ContainsZoneKey(key)) {
			// Merging into an existing map lets one key hold both networks, whichever registers
			// first.
			zones[key].AdColonyZone = zone;
		} else {
			// The constructor takes the Unity zone first and the AdColony zone second.
			Zones.Add(key, new ZoneMap(null, zone));
		}
		
	}

	// Adds a new zone to play videos on
	public static void AddZone(string key, UnityAdsHelper.Zone zone) {

		key = key.ToLower();
		
		if (ContainsZoneKey(key)) {
			zones[key].UnityAdZone = zone;
		} else {
			Zones.Add(key, new ZoneMap(zone, null));
		}
	}

	// Gets the specified zone object from the specified key
	public static ZoneMap GetZoneByKey(string key) {

		key = key.ToLower();

		// Search for the zone in any of the ad helpers
		if (ContainsZoneKey(key)) {
			return zones[key];
		}
		
		return null;
	}

	// Determines whether or not we have the specified zone key added to the ad helper
	public static bool ContainsZoneKey(string key) {

		key = key.ToLower();

		return (Zones.ContainsKey(key));
	}
	
	// Removes a zone based on its key
	public static void RemoveZone(string key) {

		key = key.ToLower();

		// Removing an unknown key does nothing.
		Zones.Remove(key);
	}

	// Remove all zones we stored in our dictionary
	public static void ResetZones() {
		// The helpers keep their own zone lists; only this map is emptied.
		Zones.Clear();
	}
	
	/// <summary>
	/// Either zone may be null; Show tries only the ones that are set.
	/// </summary>
	public class ZoneMap {

		public UnityAdsHelper.Zone UnityAdZone;
		public AdColonyHelper.Zone AdColonyZone;

		public ZoneMap(UnityAdsHelper.Zone uaZone = null, AdColonyHelper.Zone adcZone = null) {
			UnityAdZone = uaZone;
			AdColonyZone = adcZone;
		}

	}
	

	/// <summary>
	/// Only AdColony is given this callback. Unity Ads gets only AdFinished, which its helper calls
	/// only when the advert is watched to the end.
	/// </summary>
	private static void AdStarted() {
		OnAdStarted();
	}

	private static void AdFinished() {
		OnAdFinished(LastZonePlayed);
	}

	private static void AdSkipped() {

	}

	private static void AdFailed() {

	}

}
