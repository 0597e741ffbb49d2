// Stand-in for Unity Ads 1.x (namespace UnityEngine.Advertisements): initialisation, readiness, and videos that finish on the next frame through ShowOptions.resultCallback.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public bool pause;
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		public enum DebugLevel { NONE, ERROR, WARNING, INFO, DEBUG }

		static bool videosAvailable = true;
		public static bool isSupported { get { return true; } }
		public static bool isInitialized { get; private set; }
		public static bool isShowing { get; private set; }
		public static bool allowPrecache { get; set; }
		public static DebugLevel debugLevel { get; set; }
		/// <summary>The zone of every video shown, in order (null for the default zone).</summary>
		public static readonly List<string> Shown = new List<string>();

		/// <summary>Test switch: with false no zone has a video.</summary>
		public static void SetTestVideosAvailable(bool available) { videosAvailable = available; }

		public static void Initialize(string appId, bool test)
		{
			isInitialized = true;
		}

		/// <summary>Once initialised every zone (null is the default one) has a video, unless a test switched them off.</summary>
		public static bool isReady(string zoneId = null) { return isInitialized && videosAvailable; }

		/// <summary>A ready video plays and finishes on the next frame; otherwise the callback hears Failed at once.</summary>
		public static void Show(string zoneId = null, ShowOptions options = null)
		{
			Action<ShowResult> callback = options != null ? options.resultCallback : null;
			if (!isReady(zoneId) || isShowing)
			{
				if (callback != null) callback(ShowResult.Failed);
				return;
			}
			isShowing = true;
			Shown.Add(zoneId);
			new GameObject("Unity Ads video").AddComponent<Video>().callback = callback;
		}

		class Video : MonoBehaviour
		{
			public Action<ShowResult> callback;

			void Update()
			{
				Destroy(gameObject);
				isShowing = false;
				if (callback != null) callback(ShowResult.Finished);
			}
		}
	}
}
