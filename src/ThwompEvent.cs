/*
 * Glitch event lasting duration seconds, during which the static IsActive flag is raised for other
 * code to read. Begin resets the timer and drops Block enemies in pairs at columns 0 and 4, in
 * rows 7, 5, 3 and 1, one pair per second. Update accumulates lifetime and, once it exceeds
 * duration, unlocks an achievement and ends the event.
 */
using UnityEngine;
using System.Collections;

public class ThwompEvent : GlitchEvent
{
    public static bool IsActive { get; private set; }

    [SerializeField]
    private float duration;

    private float lifetime;

    protected override void Awake()
    {
        Type = GlitchEventType.Thwomp;
        base.Awake();
    }

    private void Update()
    {
        lifetime += Time.deltaTime;
        if (lifetime > duration)
        {
            GPGManager.UnlockAchievement("ACHIEVEMENT_ID_THWOMP");
            End();
        }
    } 

    public override bool Begin()
    {
        if (base.Begin())
        {
            lifetime = 0;
            IsActive = true;
            StartCoroutine(CR_Thwomp());
            return true;
        }

        return false;
    }

    public override bool End()
    {
        if (base.End())
        {
            // IsActive is cleared only when the base End succeeds, matching how Begin sets it.
            IsActive = false;

            return true;
        }

        return false;
    }

    private IEnumerator CR_Thwomp()
    {
        EnemyManager.Instance.Spawn(EnemyType.Block, new Vector2(0, 7));
        EnemyManager.Instance.Spawn(EnemyType.Block, new Vector2(4, 7));
        yield return new WaitForSeconds(1f);
        EnemyManager.Instance.Spawn(EnemyType.Block, new Vector2(0, 5));
        EnemyManager.Instance.Spawn(EnemyType.Block, new Vector2(4, 5));
        yield return new WaitForSeconds(1f);
        EnemyManager.Instance.Spawn(EnemyType.Block, new Vector2(0, 3));
        EnemyManager.Instance.Spawn(EnemyType.Block, new Vector2(4, 3));
        yield return new WaitForSeconds(1f);
        EnemyManager.Instance.Spawn(EnemyType.Block, new Vector2(0, 1));
        EnemyManager.Instance.Spawn(EnemyType.Block, new Vector2(4, 1));
    }
}
