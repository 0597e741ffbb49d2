/*
 * Runs a timed pulse sequence while the glitch is active. Begin starts a coroutine that raises
 * OnPulse with 0 and then with 1 through numPulses, one delay apart, and finally calls End, which
 * stops all coroutines. With numPulses 3 this fires 0, 1, 2 and 3 over three delays.
 */
using UnityEngine;
using System.Collections;

public class FrameRateGlitch : Glitch
{
    [SerializeField]
    private int numPulses;
    [SerializeField]
    private float delayBetweenPulses;

    public static System.Action<int> OnPulse = delegate { };

    protected override void Awake()
    {
        Type = GlitchType.FrameRate;
        base.Awake();
    }

    public override void Begin()
    {
        base.Begin();
        StartCoroutine(CR_FrameRepeat());
    }

    public override void End()
    {
        StopAllCoroutines();
        base.End();
    }

    private IEnumerator CR_FrameRepeat()
    {
        OnPulse(0);
        for (int i = 0; i < numPulses; i++)
        {
            yield return new WaitForSeconds(delayBetweenPulses);
            OnPulse(i + 1);
        }
        End();
    }
}
