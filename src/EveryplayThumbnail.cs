/*
 * Shows a recording thumbnail on this object's UITexture: each time Everyplay raises
 * ThumbnailTextureReady, the texture is set from EveryplayManager's Thumbnail.
 */
using UnityEngine;

[RequireComponent(typeof(UITexture))]
public class EveryplayThumbnail : MonoBehaviour {
	private UITexture _texture;

	void Awake() {
		_texture = GetComponent<UITexture>();
		
		Everyplay.ThumbnailTextureReady += OnThumbnailReady;
	}

	public void OnThumbnailReady(Texture2D texture, bool isPortrait) {
		_texture.mainTexture = EveryplayManager.Instance.Thumbnail;
	}
}
