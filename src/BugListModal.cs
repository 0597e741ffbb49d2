/*
 * Shows the bug list only after the dialog's open animation ends. Meanwhile the life counter is
 * held below the real total by the lives that completed missions will award, and it climbs as each
 * list node animates out with its reward.
 */
using UnityEngine;
using System.Collections;

public class BugListModal : ModalDialog
{
	#pragma warning disable 0169
	[SerializeField]
	private BugListModule bugList;
	
	[SerializeField]
	private LifeCounterWidget lifeCounter;
	#pragma warning restore 0169

	private int livesToBeAwarded;

    protected override void OnEnable()
    {
        base.OnEnable();
        BugListNode.OnAnimateOut += OnNodeAnimateOut;
    }

    protected override void OnDisable()
    {
        BugListNode.OnAnimateOut -= OnNodeAnimateOut;
    }

    private void OnNodeAnimateOut(BugListNode node, int livesRewarded)
    {
        // When the node rewarding 2 leaves, pending drops to 3 and the counter shows 7.
        livesToBeAwarded -= livesRewarded;
        lifeCounter.OverrideLives(LifeManager.Instance.Lives - livesToBeAwarded);
    }
	
	public override void Show(string title = "", string description = "")
	{
        base.Show(string.Empty, string.Empty);
        
        livesToBeAwarded = 0;
        // Example: with Lives at 10 and complete missions rewarding 2 and 3, 5 lives are pending
        // and the counter shows 5.
        for (int i = 0; i < MissionManager.MAX_MISSIONS; ++i)
            if (MissionManager.Instance.ActiveMissions[i].IsComplete)
                livesToBeAwarded += MissionManager.Instance.ActiveMissions[i].LivesRewarded;
        if (livesToBeAwarded != 0)
            lifeCounter.OverrideLives(LifeManager.Instance.Lives - livesToBeAwarded);
		
		StartCoroutine(CR_ShowBugList());
	}

	public override void Hide()
	{
		base.Hide();
		bugList.Hide();
	}

	private IEnumerator CR_ShowBugList()
	{
		while (IsAnimating)
			yield return null;

		bugList.Show();
	}
}
