/*
 * Shows a timed toast that tweens in, holds, tweens out and then deactivates itself, recolored and
 * given an icon and sound for each message type. Show restarts any message in progress, so a new
 * call replaces the current one rather than queueing behind it. Game start and game over hide it
 * at once.
 */
using UnityEngine;
using System.Collections;

public class MessageBox : MonoBehaviour
{
	private UIWidget _widget;
	private TweenPosition _tp;

    [SerializeField]
	private UILabel message;

    [SerializeField]
    private UISprite warningIcon;

    [SerializeField]
    private UISprite[] colouredSprites;

	[SerializeField]
	private Color[] COLORS;

    private void Awake()
	{
		_widget = GetComponent<UIWidget>();
		_tp = GetComponent<TweenPosition>();

		GameManager.OnBeginGame += OnBeginGame;
		GameManager.OnGameOver += OnGameOver;

		// Widens the box by the UI's horizontal aspect factor; this runs only in Awake, so the
		// width is not rescaled later.
		_widget.width = (int)(_widget.width * UIManager.Instance.RelativeAspect.x);
		
		// Starts hidden; the event subscriptions above stay live while inactive because they are
		// removed only in OnDestroy.
		gameObject.SetActive(false);
	}

	private void OnDisable()
	{
		_tp.Sample(_tp.tweenFactor, false);
	}

	private void OnDestroy()
	{
		GameManager.OnBeginGame -= OnBeginGame;
		GameManager.OnGameOver -= OnGameOver;
	}

	private void OnBeginGame()
	{
		gameObject.SetActive(false);
	}

	private void OnGameOver()
	{
		StopAllCoroutines();
		gameObject.SetActive(false);
	}

	public void Show(string text, MessageBoxType type)
	{
		Show(text, type, 3);
	}
	
	public void Show(string text, MessageBoxType type, float duration)
	{
		if (isActiveAndEnabled)
		{
			_tp.ResetToBeginning();
			StopAllCoroutines();
		}

		message.text = text;
		// COLORS is indexed by the enum's integer value, so it needs one entry per MessageBoxType
		// in declaration order.
		for (int i = 0; i < colouredSprites.Length; ++i)
			colouredSprites[i].color = COLORS[(int)type];
		switch (type)
		{
			case MessageBoxType.Notification:
				warningIcon.color = message.color = COLORS[(int)MessageBoxType.Notification];
				warningIcon.spriteName = "icon_message_circle";
				XAudioEngine.Instance.Play("sfx/ui/ui_messageBox_info");
				break;
			case MessageBoxType.Message:
				warningIcon.color = message.color = COLORS[(int)MessageBoxType.Message];
				warningIcon.spriteName = "icon_message_equals";
				XAudioEngine.Instance.Play("sfx/ui/ui_messageBox_info");
				break;
			case MessageBoxType.Alert:
				warningIcon.color = message.color = COLORS[(int)MessageBoxType.Alert];
				warningIcon.spriteName = "icon_message_alert";
				XAudioEngine.Instance.Play("sfx/ui/ui_messageBox_alert");
				break;
			case MessageBoxType.Warning:
				warningIcon.color = message.color = COLORS[(int)MessageBoxType.Warning];
				warningIcon.spriteName = "icon_message_alert";
				XAudioEngine.Instance.Play("sfx/ui/ui_messageBox_warning");
				break;
			case MessageBoxType.Error:
				warningIcon.color = message.color = COLORS[(int)MessageBoxType.Error];
				warningIcon.spriteName = "icon_message_alert";
				XAudioEngine.Instance.Play("sfx/ui/ui_messageBox_warning");
				break;
		}
        
		gameObject.SetActive(true);
		StartCoroutine(CR_Show(duration));
	}

	private IEnumerator CR_Show(float holdForSeconds)
	{
		_tp.PlayForward();
		
		yield return new WaitForSeconds(holdForSeconds);
		
		_tp.PlayReverse();
		// Waits for the reverse play to finish, when the tween disables itself, before hiding the
		// box.
		while (_tp.isActiveAndEnabled)
			yield return null;
		
		gameObject.SetActive(false);
	}
}
