using UnityEngine;
using Common.Save;

/// <summary>
/// Singleton at the root of the scene. It builds and loads the save in Awake, before any other
/// script reads it, and is kept across scene loads.
/// </summary>
public class Core : MonoBehaviour
{
	private static Core instance = null;
	public static Core Instance { get { return instance; } }

	/// <summary>
	/// Set in the scene to wipe the stored save when the SaveManager is built.
	/// </summary>
	public bool Reset;

	/// <summary>
	/// Designed levels that replace the level info file's entries; null slots keep the file's.
	/// </summary>
	public LevelDesigner[] iterationLevelPrefabs = new LevelDesigner[GameManager.ITERATION_LEVELS];

	public SaveManager SaveManager { get; private set; }

	private void Awake()
	{
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}

		// The SaveManager constructor reads Reset through Instance, so it is set first.
		instance = this;
		SaveManager = new SaveManager();
		SaveManager.Load();
	}

	private void Start()
	{
		DontDestroyOnLoad(this);

		// The managers have woken by now; each level still locked waits for the level-up that
		// unlocks it and then raises LevelContainer.OnUnlock.
		foreach (LevelContainer level in SaveManager.Levels)
		{
			level.CheckForLockStatus();
		}
	}
}
