/*
 * Runs the Iteration level-select panel: eight level nodes per page across four pages, with the
 * selected level's details and a completion count. A LevelNode selection event calls SetValues.
 * SetValues stores the static SelectedLevel, which GameModeController reads when starting a round,
 * recomputes the page, and updates the level module and the title. NavUp and NavDown step between
 * pages and relabel the nodes.
 */
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class GMIteration : MonoBehaviour 
{
	/// <summary>
	/// With eight nodes per page, pages 0 to 3 cover level indices 0 to 31.
	/// </summary>
	private const int MAX_PAGES = 4;

	public GameModeController parent;
	
	public IterationModule levelModule;

	public UILabel completionText;

	public UIXButton navUp;
	public UIXButton navDown;

	public LevelNode[] levelNodes = new LevelNode[8];

	private int page;



	public static byte SelectedLevel { get; private set; }



	void Awake()
	{
		SelectedLevel = 0;

		page = 0;

		LevelNode.OnSelect += OnLevelSelected;
	}

	void OnEnable() 
	{
		UIManager.OnRefreshValues 			+= OnRefreshValues;

		OnLevelSelected((int)SelectedLevel);

		// "D2" pads the count to two digits, e.g. 7 completed gives "07/" followed by the total.
		completionText.text = Core.Instance.SaveManager.GetLevelsCompleted().ToString("D2") + "/" + 
						GameManager.ITERATION_LEVELS.ToString();
	}

	void Start() 
	{
		navUp.Disable();
		navDown.Enable();

		// SetValues is called directly because OnLevelSelected returns early for the level that is
		// already selected, which includes the initial 0.
		SetValues((int)SelectedLevel);

		OnRefreshValues();
	}

	void OnDisable()
	{
		UIManager.OnRefreshValues 			-= OnRefreshValues;
	}

	void OnLevelSelected(int levelNumber)
	{
		if (SelectedLevel == levelNumber)
			return;

		SetValues(levelNumber);
	}

	public void OnRefreshValues()
	{
		for (int i = 0; i < levelNodes.Length; i++)
		{
			// Node i on page p shows level p * 8 + i, e.g. page 2, node 3 shows level 19.
			levelNodes[i].SetLevelText(page * 8 + i);
		}
	}

	void SetValues(int levelNumber)
	{
		SelectedLevel = (byte)levelNumber;

		// Integer division already rounds down: level 19 gives page 2.
		page = Mathf.FloorToInt(levelNumber / 8);

		// SelectedLevel is used as an index into SaveManager.Levels, so it must be below that
		// list's length.
		levelModule.RefreshValues(Core.Instance.SaveManager.Levels[SelectedLevel]);

		parent.title.UpdateInfo(2, "SELECTED::" + SelectedLevel.ToString("D2"));

		parent.title.UpdateInfo(3, "STATUS::" + Core.Instance.SaveManager.Levels[SelectedLevel].Progress.MedalsEarned.ToString("D2"));
	}

	public void NavUp()
	{
		if (page == 0) return;

		page--;

		// Landing on the first page disables the up button; any other page enables both buttons.
		if (page == 0)
		{
			navUp.Disable();
		}
		else
		{
			navUp.Enable();
			navDown.Enable();
		}

		OnRefreshValues();
	}

	public void NavDown()
	{
		if (page == MAX_PAGES - 1) return;
		
		page++;
		
		// Landing on the last page (3) disables the down button; any other page enables both
		// buttons.
		if (page == MAX_PAGES - 1)
		{
			navDown.Disable();
		}
		else
		{
			navUp.Enable();
			navDown.Enable();
		}
		
		OnRefreshValues();
	}
}
