/*
 * Records, for each finger, which objects lay under it when the touch began, by raycasting from
 * every registered camera into the 3D physics scene. Update walks the active touches and routes
 * each one by phase. A begin stores the list of hit objects under the finger id, and an end or
 * cancel raycasts again and then drops that entry. Awake has to run before any touch arrives,
 * because it creates the dictionary the handlers use.
 */
using System.Collections.Generic;
using UnityEngine;

public class TouchManager {
	/// <summary>
	/// Keyed by fingerId, which stays the same for one finger across frames, unlike the touch index
	/// passed to the handlers.
	/// </summary>
	private Dictionary<int, List<GameObject>> touches;
	private List<Camera> cameras = new List<Camera>();

	#region Monobehavior Methods
	public void Awake() {
		this.touches = new Dictionary<int, List<GameObject>>();
	}

	public void Start() {
		// Camera.main is used only when no camera was registered before Start.
		if (Application.isPlaying && this.cameras.Count == 0) { this.cameras.Add(Camera.main); }
	}

	public void Update() {
		for (int i = 0; i < Input.touchCount; i++) {
			// Touches in the Stationary phase match no branch and are skipped.
			if (Input.GetTouch(i).phase.Equals(TouchPhase.Began)) {
				this.BroadcastOnTouchBegan(i);

			} else if (Input.GetTouch(i).phase.Equals(TouchPhase.Moved)) {
				this.BroadcastOnTouchMoved(i);

			} else if (Input.GetTouch(i).phase.Equals(TouchPhase.Canceled) || Input.GetTouch(i).phase.Equals(TouchPhase.Ended)) {
				this.BroadcastOnTouchEnded(i);
			}
		}
	}

	#endregion

	private void BroadcastOnTouchBegan(int touchIndex) {
		int touchId = Input.GetTouch(touchIndex).fingerId;
		// Clearing any stale entry first keeps Dictionary.Add below from throwing on a finger id
		// whose earlier touch never reached an end.
		this.touches.Remove(touchId);

		List<GameObject> gameObjectsHit = new List<GameObject>();
		foreach (Camera camera in this.cameras) {
			Ray ray = camera.ScreenPointToRay(Input.GetTouch(touchIndex).position);
			
			RaycastHit[] hits = Physics.RaycastAll(ray);
			foreach (RaycastHit hit in hits) {
				// An object hit from several cameras is listed only once.
				if (!gameObjectsHit.Contains(hit.transform.gameObject)) {
					gameObjectsHit.Add(hit.transform.gameObject);
				}
			}
		}
		this.touches.Add(touchId, gameObjectsHit);
	}

	private void BroadcastOnTouchMoved(int touchIndex) {
		int touchId = Input.GetTouch(touchIndex).fingerId;
		List<GameObject> touchesCurrent = new List<GameObject>();
		// A finger with no recorded begin has nothing to compare against.
		if (!this.touches.TryGetValue(touchId, out touchesCurrent)) {
			return;
		}
		List<GameObject> touchesRemove = new List<GameObject>();
		touchesRemove.AddRange(touchesCurrent);

		foreach (Camera camera in this.cameras) {
			Ray ray = camera.ScreenPointToRay(Input.GetTouch(touchIndex).position);
			
			RaycastHit[] hits = Physics.RaycastAll(ray);
			foreach (RaycastHit hit in hits) {
				if (touchesRemove.Contains(hit.transform.gameObject)) {
					touchesRemove.Remove(hit.transform.gameObject);
				}
			}
		}
	}

	private void BroadcastOnTouchEnded(int touchIndex) {
		int touchId = Input.GetTouch(touchIndex).fingerId;
		List<GameObject> touchesCurrent = new List<GameObject>();
		// The removals below change the list stored for this touch, and the entry is dropped
		// afterwards. A finger with no recorded begin has no entry to drop.
		if (!this.touches.TryGetValue(touchId, out touchesCurrent)) {
			return;
		}

		foreach (Camera camera in this.cameras) {
			Ray ray = camera.ScreenPointToRay(Input.GetTouch(touchIndex).position);
			
			RaycastHit[] hits = Physics.RaycastAll(ray);
			foreach (RaycastHit hit in hits) {
				if (touchesCurrent.Contains(hit.transform.gameObject)) {
					touchesCurrent.Remove(hit.transform.gameObject);
				}
			}
		}
		this.touches.Remove(touchId);
	}

	/// <summary>
	/// Adding a camera that is already registered does nothing, so it is never raycast twice.
	/// Removing a camera that is not registered also does nothing.
	/// </summary>
	public void AddCamera(Camera camera) {
		if (!this.cameras.Contains(camera)) {
			this.cameras.Add(camera);
		}
	}

	public void RemoveCamera(Camera camera) {
		this.cameras.Remove(camera);
	}
}
