/*
 * Shows a medal's score text through the text property and toggles its completion mark with Set.
 */
using UnityEngine;

public class MedalNode : MonoBehaviour
{
	public MedalType Type;
	
	public string text {
		get { return score.text; }
		set { score.text = value; }
	}

	[SerializeField]
	private UILabel score;

	[SerializeField]
	private UISprite complete;

	private void Awake()
	{
    }
	
	public void Set(bool value) {
        complete.gameObject.SetActive(value);
    }
}
