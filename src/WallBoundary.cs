/*
 * Stretches the box collider to the UI screen size, then handles objects leaving it: the player
 * goes out of bounds, and pong balls bounce.
 */
using UnityEngine;

public class WallBoundary : MonoBehaviour
{
    private void Start()
    {
        BoxCollider bc = GetComponent<BoxCollider>();
        // Only width and height follow the screen; the collider keeps its own depth.
        bc.size = new Vector3(UIManager.Instance.ScreenSize.x, UIManager.Instance.ScreenSize.y, bc.size.z);
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player")
        {
            GameManager.Instance.Player.OutOfBounds();
        }
        else if (other.tag == "PongBall")
        {
            other.GetComponent<PongBall>().Bounce();
        }
    }
}
