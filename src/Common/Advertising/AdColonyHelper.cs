using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Common.Advertising
{
    public class AdColonyHelper
    {
        private static System.Action OnFinished;
        private static System.Action OnStart;

        /// <summary>
        /// Creates the helper, registers the AdColony zones and configures AdColony with them
        /// </summary>
        /// <param name="androidAppId">Android App ID for AdColony publisher portal</param>
        /// <param name="iOSAppId">iOS App ID for AdColony publisher portal</param>
        /// <param name="version">Version number of the application</param>
        public AdColonyHelper(string androidAppId, string iOSAppId, string version)
        {
            AddZone("lives-refill", "YOUR_ADCOLONY_ZONE_ID_1", ZoneType.Interstitial);
            AddZone("exp-boost", "YOUR_ADCOLONY_ZONE_ID_2", ZoneType.Interstitial);

            #if (UNITY_ANDROID && !UNITY_EDITOR)
            AdColony.Configure(version, androidAppId, GetZoneIds());
            #elif UNITY_IOS && !UNITY_EDITOR
            AdColony.Configure(version, iOSAppId, GetZoneIds());
            #endif

            AdColony.OnVideoStarted += OnADCAdStarted;
            AdColony.OnVideoFinished += OnADCAdFinished;
            AdColony.OnVideoFinishedWithInfo += OnADCAdFinishedWithInfo;
            AdColony.OnAdAvailabilityChange += OnADCAdAvailabilityChange;
        }


        public class Zone
        {
            public string ID;
            public ZoneType Type;

            public Zone(string id, ZoneType type)
            {
                ID = id;
                Type = type;
            }
        }

        public enum ZoneType
        {
            None, Interstitial, V4VC
        }

        public Dictionary<string, Zone> Zones { get { return zones; } }
        private Dictionary<string, Zone> zones = new Dictionary<string, Zone>();
        public string LastZonePlayed { get; private set; }

        private bool IsAdAvailable(string key)
        {
            
            if (ContainsZoneKey(key))
            {
                Zone zone = GetZoneByKey(key);

                if (zone != null)
                {
                    switch (zone.Type)
                    {
                        case ZoneType.Interstitial:
                            return AdColony.IsVideoAvailable(zone.ID);
                        case ZoneType.V4VC:
                            return AdColony.IsV4VCAvailable(zone.ID);
                    }
                }
            }

            return false;
        }

        private void AddZone(string key, string id, ZoneType type)
        {
            key = key.ToLower();

            if (ContainsZoneKey(key))
            {
                Debug.LogWarning("[AdColonyHelper]::Rejected attempt to add duplicate zone key: " + key);
                return;
            }

            zones.Add(key, new Zone(id, type));
            AdManager.AddZone(key, zones.Last().Value);
        }

        public Zone GetZoneByKey(string key)
        {
            key = key.ToLower();
            if (ContainsZoneKey(key))
                return zones[key];

            return null;
        }

        public string GetZoneIdByKey(string key)
        {
            key = key.ToLower();
            if (ContainsZoneKey(key))
                return zones[key].ID;

            return string.Empty;
        }

        private string[] GetZoneIds()
        {
            string[] zoneIds = new string[this.zones.Count];
            int i = 0;
            foreach (KeyValuePair<string, Zone> entry in this.zones)
            {
                zoneIds[i] = entry.Value.ID;
                i++;
            }

            return zoneIds;
        }

        public bool ContainsZoneKey(string key)
        {
            key = key.ToLower();
            return zones.ContainsKey(key);
        }

        /// <summary>
        /// ShowAd is used to display an AdColony ad for a registered zone key (Interstitial or V4VC)
        /// </summary>
        /// <returns><c>true</c>, if ad colony ad was shown, <c>false</c> otherwise.</returns>
        /// <param name="zoneKey">The key of the registered zone</param>
        /// <param name="onFinished">Called when the ad has finished playing.</param>
        public bool ShowAd(string zoneKey, System.Action onFinished)
        {
            OnFinished = onFinished;
            OnStart = null;
            return ShowAd(zoneKey);
        }

        public bool ShowAd(string zoneKey, System.Action onFinished, System.Action onStart)
        {
            OnFinished = onFinished;
            OnStart = onStart;
            return ShowAd(zoneKey);
        }

        public bool ShowAd(string zoneKey, bool offerV4VCBeforePlay = false, bool showPopupAfter = false)
        {
            Zone zone = GetZoneByKey(zoneKey);
            if (IsAdAvailable(zoneKey))
            {
                switch (zone.Type)
                {
                    case ZoneType.Interstitial:
                        if (AdColony.ShowVideoAd(zone.ID))
                        {
                            LastZonePlayed = zoneKey;
                            return true;
                        }

                        Debug.LogWarning("[AdColonyHelper]::Failed to show AdColony interstitial ad...");
                        return false;
                    case ZoneType.V4VC:
                        if (offerV4VCBeforePlay)
                        {
                            AdColony.OfferV4VC(showPopupAfter, zone.ID);
                            LastZonePlayed = zoneKey;
                            return true;
                        }
                        else
                        {
                            if (AdColony.ShowV4VC(showPopupAfter, zone.ID))
                            {
                                LastZonePlayed = zoneKey;
                                return true;
                            }

                            Debug.LogWarning("[AdColonyHelper]::Failed to show AdColony V4VC ad...");
                            return false;
                        }
                    default:
                        Debug.LogWarning("[AdColonyHelper]::Incorrect video zone type was requested");
                        return false;
                }
            }
            else
            {
                Debug.LogWarning("[AdColonyHelper]::Zone <" + (zone != null ? zone.ID : zoneKey) + "> was requested, but is NOT ready");
                return false;
            }
        }
            
        private void OnADCAdStarted()
        {
            Debug.Log("[AdColonyHelper]::OnADCAdStarted()");
            if (OnStart != null)
                OnStart();
        }

        private void OnADCAdFinished(bool wasShown)
        {
            Debug.Log("[AdColonyHelper]::ONADCAdFinished()");
            // The callbacks belong to the ad that just ended, so a later ad shown without them
            // does not run them again.
            System.Action onFinished = OnFinished;
            OnFinished = null;
            OnStart = null;
            if (onFinished != null)
                onFinished();
        }

        private void OnADCAdFinishedWithInfo(AdColonyAd ad)
        {
            Debug.Log("[AdColonyHelper]::AdColony ad finished playing (with info): " + ad.shown);
        }

        private void OnADCAdAvailabilityChange(bool isAvailable, string zoneId)
        {

        }
    }
}
