using UnityEngine;

public class DisableOnPause : MonoBehaviour {

	public MonoBehaviour behaviour;

	void Awake(){
		// With nothing assigned, this falls back to a MonoBehaviour found on the same object.
		if(behaviour == null) {
			behaviour = GetComponent<MonoBehaviour>();
			if(behaviour == null) {
				enabled = false;
			}
		}
	}

	void OnEnable () {
		// Handlers exist only while enabled, so disabling this component stops the toggling.
		GameManager.OnPause += OnPause;
		GameManager.OnResume += OnResume;
	}
	
	void OnDisable () {
		GameManager.OnPause -= OnPause;
		GameManager.OnResume -= OnResume;
	}

	private void OnPause() {
		behaviour.enabled = false;
	}
	
	private void OnResume() {
		behaviour.enabled = true;
	}
}
