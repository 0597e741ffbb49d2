using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;

namespace Common.Advertising {

	/// <summary>
	/// Manages all UnityAds integration with your project.
	/// </summary>
	public class UnityAdsHelper {
	
		private ShowOptions showOptions;
		private Dictionary<string, Zone> zones = new Dictionary<string, Zone>();

		/// <summary>
		/// These are static, so each ShowAd replaces the callbacks of the previous call, even one
		/// still playing.
		/// </summary>
		private static Action OnFinished;
		private static Action OnSkipped;
		private static Action OnFailed;
		private static Action OnContinue;

		public UnityAdsHelper(string androidAppId, string iOSAppId) {

			// Make sure we haven't already initialized
			if (Advertisement.isInitialized) {
				// On either early return, showOptions stays null and no zones reach AdManager, so
				// Show never falls back to Unity Ads.
				Debug.LogWarning("[UnityAdsHelper]::Unity Ads is already initialized");
				return;
			}

			// Make sure we're supported first and foremost
			if (!Advertisement.isSupported) {
				Debug.LogWarning("[UnityAdsHelper]::Unity Ads is not supported on this platform");
				return;
			}

			// Setup initial options

			Advertisement.allowPrecache = true;
			Advertisement.debugLevel = Advertisement.DebugLevel.DEBUG;

			// Initialize UnityAds with the game ID of the platform built for
			#if UNITY_IOS
			Advertisement.Initialize(iOSAppId, false);
			#else
			Advertisement.Initialize(androidAppId, false);
			#endif

			showOptions = new ShowOptions();
			// Asks Unity Ads to pause the game while the advert plays.
			showOptions.pause = true;
			// Every result goes through HandleShowResult to the callbacks stored by the latest
			// ShowAd.
			showOptions.resultCallback = HandleShowResult;

			// Add our zones
			AddZone("lives-refill", "livesRefill", ZoneType.Interstitial);
			AddZone("exp-boost", "expBoost", ZoneType.Interstitial);
		}
	
		public bool IsShowing {
			get { return Advertisement.isShowing; }
		}

		public bool IsSupported {
			get { return Advertisement.isSupported; }
		}

		public bool IsInitialized {
			get { return Advertisement.isInitialized; }
		}

		public bool IsReady {
			// A null zone checks the default zone.
			get { return IsZoneReady(null); }
		}

		// Adds a new zone to play a video on.
		private void AddZone(string key, string id, ZoneType type) {

			key = key.ToLower();

			if (ContainsZoneKey(key)) {
				Debug.LogWarning("[UnityAdsHelper]::Rejected attempt to add duplicate zone key: " + key);
			} else {
				
				// A duplicate key keeps the first zone. A new one is also registered with
				// AdManager under the same lowercase key.
				zones.Add(key, new Zone(id, type));

				// Add this to our main AdManager dictionary
				AdManager.AddZone(key, zones.Last().Value);

			}

		}

		// Gets the specified zone from the specified key
		public Zone GetZoneByKey(string key) {

			// A null key is the default zone, whose id is null.
			if (key == null)
				return new Zone(null, ZoneType.None);

			key = key.ToLower();

			// Make sure we have the specified zone key
			if (ContainsZoneKey(key)) {
				return zones[key];
			}

			return null;
		}

		// Determines whether or not we have the specified zone key added to the ad helper
		private bool ContainsZoneKey(string key) {

			key = key.ToLower();

			return zones.ContainsKey(key);
		}

		public bool IsZoneReady(string zoneId) {

			// According to Unity docs:
			// "zoneId - This is optional, so set to 'null' to default to ZoneId.DEFAULT.
			// Specifying a non-existing zone will return false.
			if (string.IsNullOrEmpty(zoneId))
				zoneId = null;

			// Empty ids are passed as null, which asks for the default zone.
			return Advertisement.isReady(zoneId);
		}

		/// <summary>
		/// Shows a rewarded video. Returns a bool determining its success or failure
		/// </summary>
		/// <returns><c>true</c> if this instance show ad the specified zoneKey skippable callBack; otherwise, <c>false</c>.</returns>
		/// <param name="zoneKey">Zone to show the ad in.</param>
		/// <param name="onFinished">On finished.</param>
		/// <param name="onSkipped">On skipped.</param>
		/// <param name="onFailed">On failed.</param>
		/// <param name="onContinue">On continue.</param>
		public bool ShowAd(string zoneKey = null, Action onFinished = null, Action onSkipped = null, Action onFailed = null, Action onContinue = null) {
			
			// Obtain zone from given key
			Zone zone = GetZoneByKey(zoneKey);

			// The callbacks are stored before the readiness check, so a call that returns false
			// still replaces them.
			OnFinished = onFinished;
			OnSkipped = onSkipped;
			OnFailed = onFailed;
			OnContinue = onContinue;

			// Double check to see if we're ready to show
			// An unknown key, or no zones at all, has no zone to show.
			if (zone != null && Advertisement.isReady(zone.ID) && !Advertisement.isShowing) {
				// Returns as soon as the advert is requested; the outcome arrives later through
				// HandleShowResult.
				Advertisement.Show(zone.ID, showOptions);
				return true;
			}

			Debug.LogWarning("[UnityAdsHelper]::Unable to show ad. Zone <" + (zone != null ? zone.ID : zoneKey) + "> is not ready.");
			
			return false;
		}

		// Determines what should happen after a completed video ad
		private void HandleShowResult(ShowResult result) {
			
			switch (result) {

			case ShowResult.Finished:

				Debug.Log("[UnityAdsHelper]::Video ad finished");

				if (OnFinished != null)
					OnFinished();

				break;

			case ShowResult.Skipped:

				Debug.Log("[UnityAdsHelper]::Video ad skipped");

				if (OnSkipped != null)
					OnSkipped();

				break;

			case ShowResult.Failed:

				Debug.Log("[UnityAdsHelper]::Video ad failed");

				if (OnFailed != null)
					OnFailed();
				
				break;
			}

			// Runs after every result, following the matching callback.
			if (OnContinue != null)
				OnContinue();

		}

		// Our zone class. Stores zone information for our video ad set-up.
		public class Zone {

			// Zone ID
			public string ID;
			// In case we ever want to integrate v4vc with the same id
			public ZoneType Type;

			public Zone(string id, ZoneType type) {
				ID = id;
				Type = type;
			}
		}
		
		public enum ZoneType { None, Interstitial, V4VC }

	}

}
