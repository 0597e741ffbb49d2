/*
 * Wraps a particle system as a reusable effect that stays inactive until played. Start stops it
 * and hides the object, enabling the object starts playback, and disabling stops and clears it so
 * each activation begins empty. Play restarts it in place, while Play(duration) hides it again
 * after the given seconds.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(ParticleSystem))]
public class CachedEffect : MonoBehaviour {
	private ParticleSystem _particleSystem;

	public bool IsPlaying {
		get { return _particleSystem.isPlaying; }
	}

	void Awake() {
		_particleSystem = GetComponent<ParticleSystem>();
	}
	
	// Use this for initialization
	void Start () {
		_particleSystem.Stop ();
		gameObject.SetActive(false);
	}
	
	void OnEnable() {
		_particleSystem.Play(true);
	}

	public void Play() {
		if(_particleSystem.isPlaying) {
			_particleSystem.Stop(true);
			_particleSystem.Clear(true);
		}
		else
			gameObject.SetActive(true);
		
		_particleSystem.Play(true);
	}

	public void Play(float duration) {
		if(_particleSystem.isPlaying)
			_particleSystem.Clear(true);
		else
			gameObject.SetActive(true);

		// If Stop hides the object first, Unity halts this coroutine along with the object.
		StartCoroutine(CR_PlayEffect(duration));
	}

	public void Stop() {
		if(_particleSystem.isPlaying) {
			_particleSystem.Stop(true);
			_particleSystem.Clear(true);
		}
		
		gameObject.SetActive(false);
	}

	IEnumerator CR_PlayEffect(float duration) {
		_particleSystem.Play(true);

		yield return new WaitForSeconds(duration);

		gameObject.SetActive(false);
	}

	void OnDisable() {
		_particleSystem.Stop(true);
		_particleSystem.Clear(true);
	}
}
