// Stand-in for the Everyplay SDK (Everyplay): replay recording state, session metadata, thumbnails and the screens it was asked to open.
using System.Collections.Generic;
using UnityEngine;

public static class Everyplay
{
	public delegate void ThumbnailTextureReadyDelegate(Texture2D texture, bool portrait);
	/// <summary>Raised by TakeThumbnail with the new thumbnail.</summary>
	public static event ThumbnailTextureReadyDelegate ThumbnailTextureReady;

	static bool recording, paused;
	/// <summary>The metadata of the current (or last) recording; a new recording starts empty.</summary>
	public static readonly Dictionary<string, object> Metadata = new Dictionary<string, object>();
	/// <summary>The Everyplay screens opened, in order: "sharing-modal" or "everyplay".</summary>
	public static readonly List<string> Opened = new List<string>();
	public static int RecordingsMade { get; private set; }

	public static bool IsRecordingSupported() { return true; }
	public static bool IsRecording() { return recording; }
	public static bool IsPaused() { return recording && paused; }

	public static void StartRecording()
	{
		recording = true;
		paused = false;
		Metadata.Clear();
	}

	public static void StopRecording()
	{
		if (recording) RecordingsMade++;
		recording = paused = false;
	}

	public static void PauseRecording() { if (recording) paused = true; }
	public static void ResumeRecording() { paused = false; }

	public static void SetMetadata(string key, object value) { Metadata[key] = value; }

	/// <summary>A blank thumbnail of the screen's shape, raised at once.</summary>
	public static void TakeThumbnail()
	{
		bool portrait = Screen.height >= Screen.width;
		var texture = portrait ? new Texture2D(72, 128, TextureFormat.RGB24, false) : new Texture2D(128, 72, TextureFormat.RGB24, false);
		if (ThumbnailTextureReady != null) ThumbnailTextureReady(texture, portrait);
	}

	public static void ShowSharingModal() { Opened.Add("sharing-modal"); }
	public static void Show() { Opened.Add("everyplay"); }
}
