/*
 * A snake segment that copies its Leader's position whenever the head calls Move and shares the
 * head's collision rules. It ends the game on a vulnerable player, is removed by an overclocked
 * one, and removes fragments and programs it touches. Despawn reports the segment through
 * OnDespawn so the head can drop it from its list.
 */
using UnityEngine;
using System.Collections;

public class SnakeBody : MonoBehaviour
{
    public Transform Leader;

    private Transform _transform;
    private Collider _collider;
    public int ScoreValue;
    public static System.Action<SnakeBody> OnDespawn = delegate { };

    public Point2D GridPosition { get { return WorldManager.Instance.PositionToGrid(_transform.position); } }

    private void Awake()
    {
        _transform = GetComponent<Transform>();
        _collider = GetComponent<Collider>();
    }


    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            if (!GameManager.Instance.Player.IsInvulnerable)
            {
                GameManager.Instance.Metrics.KilledBy = "snake";
                GameManager.Instance.GameOver(false);
            }
            else if (GameManager.Instance.Player.IsOverclockActive)
            {
                Despawn(true);
            }
        }
        else if (other.tag == "Fragment")
        {
            other.GetComponent<Fragment>().ForceDestroy();
        }
        else if (other.tag == "Program")
        {
            other.GetComponent<Enemy>().Despawn(true);
        }
    }

    public void Move()
    {
        // A destroyed leader compares equal to null, so this segment despawns without scoring. The
        // chain behind a gap then unravels one segment per Move.
        if (Leader == null)
        {
            Despawn(false);
            return;
        }
        _transform.position = Leader.position;
    }

    public void Despawn(bool wasDestroyed)
    {
        // wasDestroyed decides whether score is awarded. The collider is disabled before the event
        // so no further trigger fires before the deferred Destroy takes effect.
        if (wasDestroyed)
            GameManager.Instance.AddScore(ScoreValue, _transform.position);
        GameManager.Instance.Player.SafetyNet.RemoveTransform(_transform);
        _collider.enabled = false;
        OnDespawn(this);
        Destroy(gameObject);
    }

    private IEnumerator CR_Despawn()
    {
        yield return new WaitForSeconds(0.5f);
        Destroy(gameObject);
    }
}
