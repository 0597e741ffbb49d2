// Stand-in for Unity's engine runtime (UnityEngine): renderers, materials, textures and canvases (state only, nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		public string sortingLayerName = "Default";
		public int sortingOrder;
		bool ownMaterial;

		// Like Unity, the first use gives this renderer its own copy of the shared material.
		public Material material
		{
			get
			{
				if (!ownMaterial)
				{
					sharedMaterial = sharedMaterial != null ? new Material(sharedMaterial) : new Material();
					ownMaterial = true;
				}
				return sharedMaterial;
			}
			set { sharedMaterial = value; ownMaterial = true; }
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Color color = Color.white;
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> properties = new Dictionary<string, object>();
		public int renderQueue = 2000;

		public Material() { }
		public Material(Material source)
		{
			name = source.name;
			renderQueue = source.renderQueue;
			properties = new Dictionary<string, object>(source.properties);
		}

		object Get(string key) { return properties.TryGetValue(key, out var v) ? v : null; }
		public void SetFloat(string name, float value) { properties["float:" + name] = value; }
		public float GetFloat(string name) { return Get("float:" + name) is float f ? f : 0f; }
		public void SetTextureOffset(string name, Vector2 value) { properties["offset:" + name] = value; }
		public Vector2 GetTextureOffset(string name) { return Get("offset:" + name) is Vector2 v ? v : Vector2.zero; }
	}

	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7 }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public TextureFormat format { get; }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		/// <summary>
		/// format is stored, but mipmap is ignored here. Unity's Texture2D would build a mipmap
		/// chain when it is true.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			this.format = format;
		}
		// Nothing is drawn, so there are no pixels to read or upload.
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;
		public int depth;

		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
		}
		/// <summary>
		/// Release does nothing in this stub. Unity's frees the render texture's hardware
		/// resources.
		/// </summary>
		public void Release() { }
	}

	public class Canvas : Behaviour
	{
		public string sortingLayerName = "Default";
		public int sortingOrder;
	}
}
