/*
 * Emits experience particles and flies them to a point. On SectorModule's ready-to-update signal,
 * the live particles are captured, and each LateUpdate pulls them toward the target, shrinks them
 * and kills them near it. The object destroys itself when the sector finishes updating or a new
 * game begins.
 */
using UnityEngine;

public class ExpParticles : MonoBehaviour {
	
	public float moveSpeed;
	public float killRadius;
	public float sizeDecay;
	private ParticleSystem pSystem;
	private ParticleSystem.Particle[] particles;
	private Vector3 targetPosition;
	private bool isAttracting;
	
	void Awake() {
		pSystem = GetComponent<ParticleSystem>();
	}
	
	void OnEnable () {
		SectorModule.OnReadyToUpdate += Attract;
		SectorModule.OnFinishedUpdating += DestroyRemainingParticles;
		GameManager.OnBeginGame += OnBeginGame;
	}
	
	void OnDisable () {
		SectorModule.OnReadyToUpdate -= Attract;
		SectorModule.OnFinishedUpdating -= DestroyRemainingParticles;
		GameManager.OnBeginGame -= OnBeginGame;
	}
	
	void LateUpdate () {
		if(!isAttracting)
			return;
		
		for(int i = particles.Length - 1; i >= 0; i--) {
			particles[i].position = Vector3.Lerp(particles[i].position, targetPosition, Time.deltaTime * moveSpeed);
			particles[i].size = particles[i].size * sizeDecay;
			// killRadius is compared with the squared distance, so a value of 0.25 kills particles
			// within 0.5 units of the target.
			if((targetPosition - particles[i].position).sqrMagnitude < killRadius){
				particles[i].lifetime = -1.0f;
			}
		}
		pSystem.SetParticles(particles, particles.Length);
	}
	
	private void Attract(Vector3 toPosition) {
		targetPosition = toPosition;
		particles = new ParticleSystem.Particle[pSystem.particleCount];
		pSystem.GetParticles(particles);
		isAttracting = true;
	}
	
	private void DestroyRemainingParticles(bool isNewLevel) {
		Destroy(gameObject);
	}

	private void OnBeginGame() {
		Destroy(gameObject);
	}

	public void Emit(int count) {
		pSystem.Emit(count);
	}
}
