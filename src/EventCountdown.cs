/*
 * Shows how many rounds remain before the next glitch event, read each time the label is enabled;
 * one round uses the singular, and zero or less reads as imminent.
 */
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class EventCountdown : MonoBehaviour
{
    private UILabel label;

    private void Awake()
    {
        label = GetComponent<UILabel>();
    }

    private void OnEnable()
    {
        int roundsUntilEvent = GlitchManager.RoundsUntilGlitchEvent;
        if (roundsUntilEvent > 1)
            label.text = roundsUntilEvent + " ROUNDS UNTIL NEXT EVENT";
        else if (roundsUntilEvent == 1)
            label.text = roundsUntilEvent + " ROUND UNTIL NEXT EVENT";
        else
            label.text = "NEXT EVENT IMMINENT";
    }
}
