using UnityEngine;

public class DisableOnPause : MonoBehaviour {

	public MonoBehaviour behaviour;

	void Awake(){
		// With nothing assigned, this falls back to another MonoBehaviour found on the same object.
		if(behaviour == null) {
			behaviour = System.Array.Find(GetComponents<MonoBehaviour>(), b => b != this);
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
