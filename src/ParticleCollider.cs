using UnityEngine;
using System.Collections.Generic;

// processes collisions from the particle system
public class ParticleCollider : MonoBehaviour {

	public List<EventDelegate> OnCollision = new List<EventDelegate>();

	// executes the OnCollision delegates whenever a particle collides
	void OnParticleCollision( GameObject other ) {
		// All delegates run for every collision, whichever object was hit.
		EventDelegate.Execute(OnCollision);
	}
}
