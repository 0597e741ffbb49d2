/*
 * Shows one list node per active mission and keeps each node's text in step with MissionManager,
 * refreshing on every UIManager refresh event. Nodes are filled by index, node i from
 * ActiveMissions[i], so missions needs at least MAX_MISSIONS entries. Show starts a sequence that
 * animates completed missions out one at a time, waiting on the static BugListNode.OnAnimateOut
 * event through isNodeAnimating. It then removes them from MissionManager and fills the freed
 * nodes with the missions now at their indices.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BugListModule : MonoBehaviour
{
    [SerializeField]
    private UIGrid bugListGrid = null;
    [SerializeField]
    private List<BugListNode> missions = new List<BugListNode>(MissionManager.MAX_MISSIONS);
    /// <summary>
    /// Set before each node's out animation and cleared by OnNodeAnimateOut; the sequence waits
    /// while it is true.
    /// </summary>
    private bool isNodeAnimating;

    private void Awake()
    {
        isNodeAnimating = false;
    }

    private void OnEnable()
    {
        UIManager.OnRefreshValues += OnRefreshValues;
        BugListNode.OnAnimateOut += OnNodeAnimateOut;
        // Subscribing and then refreshing at once makes the list current as soon as it is enabled,
        // without waiting for the next refresh event.
        OnRefreshValues();
    }

    private void OnDisable()
    {
        UIManager.OnRefreshValues -= OnRefreshValues;
        BugListNode.OnAnimateOut -= OnNodeAnimateOut;
    }

    private void OnRefreshValues()
    {
        for (int i = 0; i < MissionManager.MAX_MISSIONS; i++)
        {
            Mission mission = MissionManager.Instance.ActiveMissions[i];
            missions[i].UpdateValues(
                                    mission.GetDescription(),
                                    mission.LivesRewarded,
                                    mission.GetProgress(),
                                    MissionManager.Instance.GetSpriteName(mission.Type)
                                     );
        }
        // Nodes may have just been activated by UpdateValues, so the grid is told to lay itself
        // out again.
        bugListGrid.repositionNow = true;
    }

    /// <summary>
    /// Reparenting to this module takes the node out of the grid, and moving it to the end of the
    /// list keeps the remaining nodes in order; clearing the flag lets the waiting coroutine
    /// continue.
    /// </summary>
    private void OnNodeAnimateOut(BugListNode node, int livesRewarded)
    {
        missions.Remove(node);
        node.transform.parent = transform;
        missions.Add(node);
        isNodeAnimating = false;
    }

    public void Show()
    {
        gameObject.SetActive(true);
        StartCoroutine(CR_AnimateCompletedMissions());
    }

    public void Hide()
    {
        // Stopping the sequence partway can skip its own removal call, so completed missions are
        // removed here as well.
        StopAllCoroutines();
        MissionManager.Instance.RemoveCompletedMissions();
    }

    private IEnumerator CR_AnimateCompletedMissions()
    {
        isNodeAnimating = false;

        yield return new WaitForSeconds(0.25f);

        // Walks from the last index down because each finished node moves to the list's end; with
        // [A,B,C] and missions 0 and 2 complete, C moves first giving [A,B,C], then A gives
        // [B,C,A], whereas walking upward would move A first and then meet A again at index 2.
        for (int i = MissionManager.MAX_MISSIONS - 1; i >= 0; i--)
        {
            if (MissionManager.Instance.ActiveMissions[i].IsComplete)
            {
                isNodeAnimating = true;
                missions[i].AnimateOut();
                while (isNodeAnimating)
                    yield return null;

                yield return new WaitForSeconds(0.25f);
            }
        }

        MissionManager.Instance.RemoveCompletedMissions();
        bugListGrid.repositionNow = true;

        // Nodes that animated out were deactivated by BugListNode, so the inactive ones each get
        // the mission now at their index and rejoin the grid, 0.25 seconds apart.
        for (int i = 0; i < MissionManager.MAX_MISSIONS; i++)
        {
            if (!missions[i].IsActive)
            {
                yield return new WaitForSeconds(0.25f);
                Mission mission = MissionManager.Instance.ActiveMissions[i];
                missions[i].UpdateValues(
                                        mission.GetDescription(),
                                        mission.LivesRewarded,
                                        mission.GetProgress(),
                                        MissionManager.Instance.GetSpriteName(mission.Type)
                                        );
                missions[i].transform.parent = bugListGrid.transform;
                bugListGrid.repositionNow = true;
            }
        }

        // A last refresh brings every node up to date, including the ones that were not replaced.
        OnRefreshValues();
    }
}
