/*
 * Runs a pong round: the ball starts at the origin, and paddles sit at y = ±840. The top paddle
 * tracks the ball and the bottom paddle tracks the player, with a center line and two score
 * labels. PongBall.OnBallLost drives scoring. A ball lost below y = 0 scores for the top side, and
 * one lost above scores for the bottom side. After each of the first two points the ball is reset
 * and relaunched. The third point plays the "trigDead" animations, unlocks an achievement and ends
 * the event one second later, destroying the created objects and hiding the labels.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PongEvent : GlitchEvent
{
	public GameObject pongPaddlePrefab;
	private PongPaddle topPaddle;
	private PongPaddle bottomPaddle;
	public GameObject pongBallPrefab;
	private PongBall pongBall;
	public GameObject centerLinePrefab;
	private GameObject centerLine;
	[SerializeField]
	private UILabel topScore;
	[SerializeField]
	private UILabel bottomScore;

	private int pointsScored;

	public PongEvent() : base() { }

	protected override void Awake()
	{
		Type = GlitchEventType.Pong;
		base.Awake();
	}

	private void OnBallLost()
	{
		pointsScored++;
		if(pongBall.transform.position.y < 0)
		{
			topScore.GetComponent<TweenColor>().ResetToBeginning();
			topScore.GetComponent<TweenColor>().PlayForward();
			// The score is kept only in the label text, which Begin sets to "0" so parsing it here
			// succeeds.
			topScore.text = (int.Parse(topScore.text) + 1).ToString();
		}
		else
		{
			bottomScore.GetComponent<TweenColor>().ResetToBeginning();
			bottomScore.GetComponent<TweenColor>().PlayForward();
			bottomScore.text = (int.Parse(bottomScore.text) + 1).ToString();
		}
		
		// Counts points for both sides together, so the round lasts exactly three lost balls.
		if(pointsScored < 3)
		{
			StartCoroutine(CR_Reset());
		}
		else
		{
			StartCoroutine(CR_End());
			GPGManager.UnlockAchievement("ACHIEVEMENT_ID_PONG");
		}
	}

	public override bool Begin()
	{
		if(base.Begin())
		{
			pointsScored = 0;
			pongBall = ((GameObject)Instantiate(pongBallPrefab, Vector3.zero, pongBallPrefab.transform.rotation)).GetComponent<PongBall>();
			topPaddle = ((GameObject)Instantiate(pongPaddlePrefab, new Vector3(0, 840, 0), Quaternion.Euler(pongPaddlePrefab.transform.rotation.x, pongPaddlePrefab.transform.rotation.y, pongPaddlePrefab.transform.rotation.z + 180))).GetComponent<PongPaddle>();
			topPaddle.Target = pongBall.transform;
			bottomPaddle = ((GameObject)Instantiate(pongPaddlePrefab, new Vector3(0, -840, 0), pongPaddlePrefab.transform.rotation)).GetComponent<PongPaddle>();
			bottomPaddle.Target = GameManager.Instance.Player.transform;
			centerLine = (GameObject)Instantiate(centerLinePrefab, Vector3.zero, centerLinePrefab.transform.rotation);
			topScore.text = "0";
			bottomScore.text = "0";
			topScore.gameObject.SetActive(true);
			bottomScore.gameObject.SetActive(true);
			// Subscribed after the ball exists, since OnBallLost reads its position.
			PongBall.OnBallLost += OnBallLost;
			StartCoroutine(CR_Begin());
			return true;
		}
		return false;
	}

	public override bool End()
	{
		if(base.End())
		{
			PongBall.OnBallLost -= OnBallLost;
			Destroy(pongBall.gameObject);
			Destroy(topPaddle.gameObject);
			Destroy(bottomPaddle.gameObject);
			Destroy(centerLine);
			topScore.gameObject.SetActive(false);
			bottomScore.gameObject.SetActive(false);
			return true;
		}
		return false;
	}

	// Coroutines
	private IEnumerator CR_Begin()
	{
		yield return new WaitForSeconds(1.0f);
		while(GameManager.Instance.IsPaused)
		{
			yield return null;
		}
		pongBall.InitialMove();
	}

	private IEnumerator CR_Reset()
	{
		// Total pause before relaunch is about two seconds: one here and one in CR_Begin, plus any
		// time paused.
		pongBall.transform.position = Vector3.zero;
		yield return new WaitForSeconds(1.0f);
		StartCoroutine(CR_Begin());
	}

	private IEnumerator CR_End()
	{
		topPaddle.Animator.SetTrigger("trigDead");
		bottomPaddle.Animator.SetTrigger("trigDead");
		pongBall.Animator.SetTrigger("trigDead");
		centerLine.GetComponent<Animator>().SetTrigger("trigDead");
		yield return new WaitForSeconds(1.0f);
		// End runs after the one-second animation, so the objects are destroyed only once it has
		// played.
		End();
	}
}
