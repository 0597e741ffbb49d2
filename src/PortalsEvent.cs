/*
 * Places a blue and an orange portal on two free grid nodes, at some distance from each other
 * where possible, and links them to each other. It marks both nodes occupied. The event ends after
 * duration seconds with an achievement, and End despawns both portals and frees the nodes.
 */
using UnityEngine;
using System.Collections.Generic;

public class PortalsEvent : GlitchEvent
{
	[SerializeField]
	private float duration;
	private float lifetime;

	public GameObject bluePortalPrefab;
	public GameObject orangePortalPrefab;
	private Portal bluePortal;
	private Portal orangePortal;

	private Point2D firstPosition;
	private Point2D secondPosition;

	public PortalsEvent() : base() { }

	protected override void Awake()
	{
		Type = GlitchEventType.Portal;
		base.Awake();
	}

	private void Update()
	{
		// lifetime is reset only in Begin.
		lifetime += Time.deltaTime;
		if(lifetime > duration)
		{
			GPGManager.UnlockAchievement("ACHIEVEMENT_ID_PORTALS");
			End();
		}
	}

	public override bool Begin()
	{
		if(base.Begin())
		{
			lifetime = 0.0f;

			firstPosition = WorldManager.Instance.GetAvailableGridIndex();
			secondPosition = firstPosition;
			List<Point2D> openNodes = WorldManager.Instance.GetAvailableGridNodes();
			// Steps diagonally with wraparound until a free node's squared grid distance exceeds 13.
			// If none is found in max(width, height) steps, the last candidate is used.
			for(int i = 0; i < Mathf.Max(WorldManager.Instance.GridWidth, WorldManager.Instance.GridHeight); i++)
			{
				// Both coordinates wrap independently: on a 7×7 grid from (1,1), the candidates
				// are (2,2), (3,3) and then (4,4), whose squared distance 18 is the first above
				// 13.
				secondPosition.x = (secondPosition.x + 1) % WorldManager.Instance.GridWidth;
				secondPosition.y = (secondPosition.y + 1) % WorldManager.Instance.GridHeight;
				if((firstPosition - secondPosition).sqrMagnitude > 13 && openNodes.Contains(secondPosition))
				{
					break;
				}
			}

			bluePortal = ((GameObject)Instantiate(bluePortalPrefab, WorldManager.Instance.GridToPosition(firstPosition), bluePortalPrefab.transform.rotation)).GetComponent<Portal>();
			orangePortal = ((GameObject)Instantiate(orangePortalPrefab, WorldManager.Instance.GridToPosition(secondPosition), orangePortalPrefab.transform.rotation)).GetComponent<Portal>();
			bluePortal.AlternatePortal = orangePortal;
			orangePortal.AlternatePortal = bluePortal;
			// Marking both nodes keeps them out of later free-node requests until End frees them.
			WorldManager.Instance.AddOccupiedNodes(new Point2D[] { firstPosition, secondPosition });
			CameraManager.Instance.Shake(0.15f, true);
			return true;
		}
		return false;
	}

	public override bool End()
	{
		if(base.End())
		{
			bluePortal.Despawn();
			orangePortal.Despawn();
			WorldManager.Instance.RemoveOccupiedNodes(new Point2D[] { firstPosition, secondPosition });
			return true;
		}
		return false;
	}
}
