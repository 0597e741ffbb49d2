/*
 * Drives a dead-pixel overlay by feeding the game's corruption level into the material's
 * _Corruption value. Awake hooks the GameManager events: a new game zeroes the value and picks a
 * random noise offset, each corruption change is copied straight in, and both game over and game
 * exit fade the value back to zero together with the audio distortion.
 */
using System.Collections;
using UnityEngine;

public class DeadPixelsGlitch : MonoBehaviour
{
	private Material _material;

	private void Awake()
	{
		_material = GetComponent<Renderer>().material;

		GameManager.OnBeginGame += OnBeginGame;
		GameManager.OnGameOver += OnGameOver;
		GameManager.OnGameExit += OnGameOver;
		GameManager.OnCorruptionChanged += OnCorruptionChanged;
	}

	private void Start()
	{
		// Scales the overlay by the UI's relative aspect so it covers the screen at any aspect
		// ratio.
		gameObject.transform.localScale = Vector3.Scale(gameObject.transform.localScale, UIManager.Instance.RelativeAspect);
	}

	private void OnBeginGame()
	{
		_material.SetFloat("_Corruption", 0f);
		_material.SetTextureOffset("_NoiseTexture", new Vector2(Random.Range(0f, 1f), Random.Range(0f, 1f)));
	}

	private void OnGameOver()
	{
		// Coroutines can't start on an inactive object, so the fade is only run when the component
		// is active.
		if (isActiveAndEnabled)
			StartCoroutine(CR_ClearDeadPixels());
	}

	private void OnCorruptionChanged (float corruption)
	{
		_material.SetFloat("_Corruption", corruption);
	}

	private IEnumerator CR_ClearDeadPixels()
	{
		float corruption = GameManager.Instance.Corruption;
		// Steps down in 40 equal parts 0.04 seconds apart: from 0.8 each step takes off 0.02, so
		// the fade lasts about 1.6 seconds. At zero corruption the loop does not run.
		for (float c = corruption; c > 0.0f; c -= corruption / 40.0f)
		{
			c = Mathf.Max (c, 0.0f);
			_material.SetFloat("_Corruption", c);
			XAudioEngine.Instance.FXDistortion(c);
			yield return new WaitForSeconds(0.04f);
		}
		// The last step can fall below zero and leave the loop, so zero is set here.
		_material.SetFloat("_Corruption", 0.0f);
		XAudioEngine.Instance.FXDistortion(0.0f);
	}

	public void Jitter()
	{
		_material.SetTextureOffset("_NoiseTexture", new Vector2(Random.Range(0f, 1f), Random.Range(0f, 1f)));
	}

	private IEnumerator CR_Jitter()
	{
		for (int i = 0; i < 5; i++)
		{
			_material.SetTextureOffset("_NoiseTexture", new Vector2(Random.Range(0f, 1f), Random.Range(0f, 1f)));
			
			yield return new WaitForSeconds(Random.Range(0.05f, 0.25f));
		}
	}
}
