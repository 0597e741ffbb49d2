/*
 * Glitch event that spawns a Snake from snakePrefab when the base Begin succeeds and destroys the
 * snake's head when the base End succeeds. The head's OnDestroy then destroys its own segments.
 */
using UnityEngine;

public class SnakeEvent : GlitchEvent
{
    [SerializeField]
    private GameObject snakePrefab;

    private Snake snake;

    protected override void Awake()
    {
        Type = GlitchEventType.Snake;
        base.Awake();
    }

    public override bool Begin()
    {
        if (base.Begin())
        {
            snake = GameObject.Instantiate(snakePrefab).GetComponent<Snake>();

            return true;
        }

        return false;
    }

    public override bool End()
    {
        if (base.End())
        {
            Destroy(snake.gameObject);

            return true;
        }

        return false;
    }
}
