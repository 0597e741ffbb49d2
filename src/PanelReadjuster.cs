/*
 * Once at Start, moves a panel to a whole-screen offset and stretches one of its anchors a screen
 * width outward.
 */
using UnityEngine;

[RequireComponent(typeof(Transform), typeof(UIPanel))]
public class PanelReadjuster : MonoBehaviour
{
	public enum DirectionFromCenter
	{
        Left,
		Right
	}
	
	public DirectionFromCenter direction;

	private void Awake()
	{
		
	}

	private void Start()
	{
	    // Divides world x by the UI-to-world scale to get the position in UI units.
	    float uiPositionX = transform.position.x / UIManager.UI_TO_WORLD_SCALE;
	    // Rounds the UI x to the nearest multiple of 1080 and scales by screen width: an x of 2100
	    // rounds to 2, so magnitude is twice the floored screen width.
	    float magnitude = Mathf.FloorToInt(UIManager.Instance.ScreenSize.x) 
	                      * Mathf.RoundToInt(uiPositionX / 1080f);

		if (direction == DirectionFromCenter.Left)
		{
			GetComponent<UIPanel>().leftAnchor.absolute = -(int)UIManager.Instance.ScreenSize.x;
            gameObject.transform.localPosition = new Vector3(magnitude, 0, 0);
        }
		else if (direction == DirectionFromCenter.Right)
		{
			GetComponent<UIPanel>().rightAnchor.absolute = (int)UIManager.Instance.ScreenSize.x;
            gameObject.transform.localPosition = new Vector3(magnitude, 0, 0);
        }

        GetComponent<UIPanel>().UpdateAnchors();
	}
}
