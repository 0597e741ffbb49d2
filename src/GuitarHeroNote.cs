/*
 * Moves a single falling note. Start places it 1000 units above the row-4 node in the column for
 * its color (0 to 4, green to orange), and Update moves it down until it falls below y -1000,
 * which counts as a miss. Touching the player counts as a catch. Both outcomes report through
 * OnDespawn before the note is destroyed. The note mirrors the event's star power on its animator
 * and destroys itself on game over or exit.
 */
using System.Collections;
using UnityEngine;

public class GuitarHeroNote : MonoBehaviour {
    public GuitarHeroNoteColor color;
    public float moveSpeed;

	public static System.Action<GuitarHeroNote, bool> OnDespawn = (GuitarHeroNote a, bool b) => {};

    private Transform _transform;
    private Animator _animator;
    private Collider _collider;

	void Awake () {
		_transform = GetComponent<Transform>();
        _animator = GetComponent<Animator>();
        _collider = GetComponent<Collider>();
	}

    void Start () {
        _transform.position = GetSpawnPosition(color);
        // Applies the current state first, since star power may already be on when this note
        // appears, and then follows later changes.
        OnStarPower(GuitarHeroEvent.IsStarPowerEnabled);
        GuitarHeroEvent.OnStarPower += OnStarPower;
        GameManager.OnGameOver += OnGameOver;
		GameManager.OnGameExit += OnGameExit;
    }

    void Update () {
        // The factor of 60 makes moveSpeed a per-frame distance at 60 fps; for example, moveSpeed
        // 5 falls 300 units a second.
        _transform.position += Vector3.down * Time.deltaTime * 60 * moveSpeed;
        if (_transform.position.y < -1000) {
            Despawn(false);
        }
    }

    /// <summary>
    /// A note also clears any enemy or fragment it passes through.
    /// </summary>
    void OnTriggerEnter (Collider other) {
        if (other.tag == "Player") {
            Despawn(true);
        } else if (other.tag == "Program") {
            other.GetComponent<Enemy>().Kill();
        } else if (other.tag == "Fragment") {
            other.GetComponent<Fragment>().Despawn(false);
        }
    }

	void OnDestroy () {
		GuitarHeroEvent.OnStarPower -= OnStarPower;
        GameManager.OnGameOver -= OnGameOver;
		GameManager.OnGameExit -= OnGameExit;
	}

    void OnStarPower (bool isActive) {
        _animator.SetBool("isStarPower", isActive);
    }

	void OnGameOver () {
		Destroy(gameObject);
	}

	void OnGameExit () {
		Destroy(gameObject);
	}

    public void Despawn (bool wasCollected) {
        // Listeners hear the outcome before the object goes away. A caught note lingers 0.5 s,
        // frozen and without its collider so it cannot trigger again, while its collect animation
        // plays.
        OnDespawn(this, wasCollected);
        if (wasCollected) {
            _animator.SetTrigger("trigCollect");
            _collider.enabled = false;
            moveSpeed = 0;
            StartCoroutine(CR_Despawn());
        } else {
            Destroy(gameObject);
        }
    }

    private IEnumerator CR_Despawn () {
        yield return new WaitForSeconds(0.5f);
        Destroy(gameObject);
    }

	private Vector3 GetSpawnPosition (GuitarHeroNoteColor lane) {
		Vector3 pos = new Vector3();
		switch (lane) {
			case GuitarHeroNoteColor.Green:
				pos = WorldManager.Instance.GetNode(0, 4).Position;
			break;
			case GuitarHeroNoteColor.Red:
				pos = WorldManager.Instance.GetNode(1, 4).Position;
			break;
			case GuitarHeroNoteColor.Yellow:
				pos = WorldManager.Instance.GetNode(2, 4).Position;
			break;
			case GuitarHeroNoteColor.Blue:
				pos = WorldManager.Instance.GetNode(3, 4).Position;
			break;
			case GuitarHeroNoteColor.Orange:
				pos = WorldManager.Instance.GetNode(4, 4).Position;
			break;
		}
		pos += new Vector3(0, 1000, 0);
		return pos;
	}
}
