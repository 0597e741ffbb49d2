using UnityEngine;

/// <summary>
/// Persistent singleton over Everyplay replay recording; it keeps the latest thumbnail for the
/// game-over screen.
/// </summary>
public class EveryplayManager : MonoBehaviour
{
	private static EveryplayManager instance = null;

	public static EveryplayManager Instance
	{
		get { return instance; }
	}

	/// <summary>
	/// The last thumbnail Everyplay raised; null until the first one.
	/// </summary>
	public Texture2D Thumbnail { get; private set; }

	/// <summary>
	/// Subscribes here, so objects that read Thumbnail in their own ThumbnailTextureReady handler
	/// must wake after this one.
	/// </summary>
	void Awake()
	{
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}

		instance = this;
		Everyplay.ThumbnailTextureReady += OnThumbnailReady;
		GameManager.OnGameExit += StopRecording;
		DontDestroyOnLoad(this);
	}

	void OnThumbnailReady(Texture2D texture, bool isPortrait)
	{
		Thumbnail = texture;
	}

	/// <summary>
	/// Starts a new recording unless one is already running.
	/// </summary>
	public void StartRecording()
	{
		if (Everyplay.IsRecordingSupported() && !Everyplay.IsRecording())
		{
			Everyplay.StartRecording();
		}
	}

	public void StopRecording()
	{
		if (Everyplay.IsRecording())
		{
			Everyplay.StopRecording();
		}
	}

	public void Share()
	{
		Everyplay.ShowSharingModal();
	}

	public void Show()
	{
		Everyplay.Show();
	}

	public void OnPause()
	{
		if (Everyplay.IsRecording())
		{
			Everyplay.PauseRecording();
		}
	}

	public void OnResume()
	{
		if (Everyplay.IsPaused())
		{
			Everyplay.ResumeRecording();
		}
	}
}
