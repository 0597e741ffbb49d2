/*
 * Controls an enemy that ends the game on contact with a vulnerable player and otherwise despawns
 * when touched, unless the player's hide is active. It removes fragments and other enemies it
 * touches. It also despawns when a Destroy fragment is collected less than 3 cells away on both
 * axes, or on leaving a trigger while fully outside the camera frustum. Despawn awards ScoreValue,
 * leaves the player's SafetyNet, raises OnDespawn and destroys the object.
 */
using UnityEngine;

public class Invader : MonoBehaviour {
	public static System.Action<Invader> OnDespawn = (Invader a) => {};

    private Transform _transform;
    private Collider _collider;

	public int ScoreValue;

    public Point2D GridPosition { get { return WorldManager.Instance.PositionToGrid(_transform.position); } }

	void Awake () {
		_transform = GetComponent<Transform>();
        _collider = GetComponent<Collider>();
	}

    void Start () {
        // Subscribed for the object's lifetime and dropped in OnDestroy, so a destroyed invader no
        // longer reacts to fragments.
        Fragment.OnCollect += OnFragmentCollect;
    }

	void OnTriggerEnter (Collider other) {
        if (other.tag == "Player") {
			if (!GameManager.Instance.Player.IsInvulnerable) {
				GameManager.Instance.GameOver(false);
			} else if (!GameManager.Instance.Player.IsHideActive) {
                Despawn();
            }
		} else if (other.tag == "Fragment") {
			other.GetComponent<Fragment>().ForceDestroy();
		} else if (other.tag == "Program") {
			other.GetComponent<Enemy>().Kill();
		}
	}

    void OnTriggerExit () {
        // Runs on any trigger exit, but despawns only when the collider bounds lie entirely
        // outside the camera planes.
        if (!GeometryUtility.TestPlanesAABB(CameraManager.Instance.FrustrumPlanes, _collider.bounds)) {
            Despawn();
        }
	}

	void OnDestroy () {
        Fragment.OnCollect -= OnFragmentCollect;
	}

	private void OnFragmentCollect (Fragment frag) {
		if (frag.Type == FragmentType.Destroy && Mathf.Abs(GridPosition.x - frag.GridPosition.x) < 3 && Mathf.Abs(GridPosition.y - frag.GridPosition.y) < 3) {
			Despawn();
		}
	}

    public void Despawn () {
        GameManager.Instance.AddScore(ScoreValue, _transform.position);
        GameManager.Instance.Player.SafetyNet.RemoveTransform(_transform);
        OnDespawn(this);
        Destroy(gameObject);
	}
}
