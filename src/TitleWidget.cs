/*
 * Holds a title label and an array of info labels and sets their text, and optionally their color,
 * on request; an index outside the array throws.
 */
using UnityEngine;

public class TitleWidget : MonoBehaviour
{
    public UILabel titleText;
    public UILabel[] infoTexts = new UILabel[4];
	
    void Awake()
    {
    }

    public void UpdateText(string text)
    {
        titleText.text = text;
    }

    public void UpdateInfo(int index, string text)
    {
        infoTexts[index].text = text;
    }

    public void UpdateInfo(int index, string text, Color co)
    {
        infoTexts[index].text = text;
        infoTexts[index].color = co;
    }
}
