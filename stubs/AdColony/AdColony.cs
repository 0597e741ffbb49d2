// Stand-in for the AdColony Unity plugin (AdColony, AdColonyAd): configured zones, video availability, and videos that start at once and finish on the next frame.
using System.Collections.Generic;
using UnityEngine;

/// <summary>The ad that just finished.</summary>
public class AdColonyAd
{
	public string zoneID;
	public bool shown;
}

public static class AdColony
{
	public delegate void VideoStartedDelegate();
	public delegate void VideoFinishedDelegate(bool adWasShown);
	public delegate void VideoFinishedWithInfoDelegate(AdColonyAd ad);
	public delegate void AdAvailabilityChangeDelegate(bool available, string zoneId);

	public static VideoStartedDelegate OnVideoStarted;
	public static VideoFinishedDelegate OnVideoFinished;
	public static VideoFinishedWithInfoDelegate OnVideoFinishedWithInfo;
	public static AdAvailabilityChangeDelegate OnAdAvailabilityChange;

	static readonly HashSet<string> zones = new HashSet<string>();
	static bool videosAvailable = true, playing;
	/// <summary>The zone of every video shown, in order.</summary>
	public static readonly List<string> Shown = new List<string>();

	/// <summary>Test switch: with false no zone has a video (the plugin starts with videos for every configured zone).</summary>
	public static void SetTestVideosAvailable(bool available)
	{
		videosAvailable = available;
		foreach (var zone in zones)
			if (OnAdAvailabilityChange != null) OnAdAvailabilityChange(available, zone);
	}

	/// <summary>Only configured zones ever have videos.</summary>
	public static void Configure(string version, string appId, params string[] zoneIds) { zones.UnionWith(zoneIds); }

	public static bool IsVideoAvailable(string zoneId) { return videosAvailable && !playing && zones.Contains(zoneId); }
	public static bool IsV4VCAvailable(string zoneId) { return IsVideoAvailable(zoneId); }

	public static bool ShowVideoAd(string zoneId)
	{
		if (!IsVideoAvailable(zoneId))
			return false;
		playing = true;
		Shown.Add(zoneId);
		if (OnVideoStarted != null) OnVideoStarted();
		new GameObject("AdColony video").AddComponent<Video>().zone = zoneId;
		return true;
	}

	public static bool ShowV4VC(bool showPopup, string zoneId) { return ShowVideoAd(zoneId); }
	public static void OfferV4VC(bool showPopup, string zoneId) { ShowVideoAd(zoneId); }

	/// <summary>The playing video: watched to the end on its first frame.</summary>
	class Video : MonoBehaviour
	{
		public string zone;

		void Update()
		{
			Destroy(gameObject);
			playing = false;
			if (OnVideoFinished != null) OnVideoFinished(true);
			if (OnVideoFinishedWithInfo != null) OnVideoFinishedWithInfo(new AdColonyAd { zoneID = zone, shown = true });
		}
	}
}
