using UnityEngine;

// attach to a gameObject who's parent object can world-collide with the Player
public class OneSidedColliderHelper : MonoBehaviour {
	public Collider target;

	// Use this for initialization
	void Start () {

		// if null, use the parent's collider
		if (target == null){
			// Throws if the object has no parent, because transform.parent is then null.
			target = this.transform.parent.GetComponent<Collider>();
		}

		// isn't attached to anythang, remove thyself
		if (target == null){
			// With no collider to toggle, this trigger and the component are switched off so the
			// handlers below do nothing.
			this.GetComponent<Collider>().enabled = false;
			this.enabled = false;
		}
	}

	// disable our other object if Player collides
	// (hack for clipping bug)
	void OnTriggerEnter( Collider other ) {
		if (other.tag == "Player"){
			// Turns off the target collider while the Player is inside this trigger, and cancels a
			// re-enable still pending from an earlier exit.
			StopAllCoroutines();
			target.enabled = false;
		}
	}

	// re-enable the other object shortly after the Player leaves
	void OnTriggerExit ( Collider other ) {
		if (other.tag == "Player"){
			// Each exit starts its own delay, so the target turns back on 0.5 seconds after the
			// last exit, unless the Player has entered again.
			StartCoroutine(CR_ReenableAfter(0.5f));
		}
	}

	private System.Collections.IEnumerator CR_ReenableAfter ( float delay ) {
		yield return new WaitForSeconds(delay);
		target.enabled = true;
	}
}
