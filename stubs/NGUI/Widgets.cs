// Stand-in for NGUI (Tasharen's UI toolkit for Unity): the widgets and panels (UIRect, UIWidget, UILabel, UISprite, UITexture, UIPanel, UIDrawCall.Clipping, UIProgressBar, UITextList, UIGrid, AnimatedAlpha, AnimatedColor). They hold their values; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Base of widgets and panels: alpha, the rect it lies in, and four edge anchors.</summary>
public abstract class UIRect : MonoBehaviour
{
	/// <summary>An edge follows the target's edges: relative 0 is its left/bottom, 1 its right/top; absolute is added in local units.</summary>
	[System.Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;
		public AnchorPoint() { }
		public AnchorPoint(float relative) { this.relative = relative; }
	}

	public AnchorPoint leftAnchor = new AnchorPoint(0f);
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint(0f);
	public AnchorPoint topAnchor = new AnchorPoint(1f);

	public abstract float alpha { get; set; }

	/// <summary>Corners in world space: bottom-left, top-left, top-right, bottom-right.</summary>
	public abstract Vector3[] worldCorners { get; }

	/// <summary>Takes the new rect, given by its corners in this object's own space.</summary>
	protected abstract void SetLocalRect(Vector3 min, Vector3 max);

	/// <summary>The nearest rect up the hierarchy.</summary>
	public UIRect parent
	{
		get { Transform p = transform.parent; return p != null ? p.GetComponentInParent<UIRect>() : null; }
	}

	/// <summary>Moves every anchored edge onto its target; edges without a target stay.</summary>
	public void UpdateAnchors()
	{
		if (leftAnchor.target == null && rightAnchor.target == null && bottomAnchor.target == null && topAnchor.target == null) return;
		Vector3[] c = worldCorners;
		Vector3 min = transform.InverseTransformPoint(c[0]), max = transform.InverseTransformPoint(c[2]);
		min.x = Edge(leftAnchor, true, min.x);
		max.x = Edge(rightAnchor, true, max.x);
		min.y = Edge(bottomAnchor, false, min.y);
		max.y = Edge(topAnchor, false, max.y);
		SetLocalRect(min, max);
	}

	float Edge(AnchorPoint a, bool horizontal, float current)
	{
		if (a.target == null) return current;
		UIRect r = a.target.GetComponent<UIRect>();
		Vector3 lo = a.target.position, hi = lo;
		if (r != null) { Vector3[] c = r.worldCorners; lo = c[0]; hi = c[2]; }
		lo = transform.InverseTransformPoint(lo);
		hi = transform.InverseTransformPoint(hi);
		return horizontal ? lo.x + (hi.x - lo.x) * a.relative + a.absolute : lo.y + (hi.y - lo.y) * a.relative + a.absolute;
	}
}

/// <summary>A rectangle of width x height centred on its transform, with a colour.</summary>
public class UIWidget : UIRect
{
	public Color color = Color.white;
	public int width = 100;
	public int height = 100;

	public override float alpha { get { return color.a; } set { color.a = value; } }

	public override Vector3[] worldCorners
	{
		get
		{
			float x = width * 0.5f, y = height * 0.5f;
			return new[] { transform.TransformPoint(new Vector3(-x, -y, 0f)), transform.TransformPoint(new Vector3(-x, y, 0f)),
				transform.TransformPoint(new Vector3(x, y, 0f)), transform.TransformPoint(new Vector3(x, -y, 0f)) };
		}
	}

	protected override void SetLocalRect(Vector3 min, Vector3 max)
	{
		Vector3 c = (min + max) * 0.5f;
		transform.localPosition += transform.localRotation * Vector3.Scale(new Vector3(c.x, c.y, 0f), transform.localScale);
		width = Mathf.RoundToInt(max.x - min.x);
		height = Mathf.RoundToInt(max.y - min.y);
	}
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UISprite : UIWidget
{
	public string spriteName;
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
	public Transform cachedTransform { get { return transform; } }
	public GameObject cachedGameObject { get { return gameObject; } }
}

public static class UIDrawCall
{
	public enum Clipping { None, SoftClip }
}

/// <summary>
/// A panel: an alpha for its children and, when clipping, a visible region: baseClipRegion (centre x, y and
/// size z, w in the panel's own space) shifted by clipOffset.
/// </summary>
public class UIPanel : UIRect
{
	[SerializeField] float mAlpha = 1f;
	public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;
	public Vector4 baseClipRegion;
	public Vector2 clipOffset;

	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }

	/// <summary>The visible region now: centre x, y and size z, w in the panel's own space.</summary>
	public Vector4 finalClipRegion
	{
		get { return new Vector4(baseClipRegion.x + clipOffset.x, baseClipRegion.y + clipOffset.y, baseClipRegion.z, baseClipRegion.w); }
	}

	/// <summary>The clip region's corners; a panel that does not clip covers the UI camera's view.</summary>
	public override Vector3[] worldCorners
	{
		get
		{
			Camera cam = UICamera.mainCamera;
			if (clipping == UIDrawCall.Clipping.None && cam != null)
			{
				float z = transform.position.z - cam.transform.position.z;
				return new[] { cam.ViewportToWorldPoint(new Vector3(0f, 0f, z)), cam.ViewportToWorldPoint(new Vector3(0f, 1f, z)),
					cam.ViewportToWorldPoint(new Vector3(1f, 1f, z)), cam.ViewportToWorldPoint(new Vector3(1f, 0f, z)) };
			}
			Vector4 r = finalClipRegion;
			float x = r.z * 0.5f, y = r.w * 0.5f;
			return new[] { transform.TransformPoint(new Vector3(r.x - x, r.y - y, 0f)), transform.TransformPoint(new Vector3(r.x - x, r.y + y, 0f)),
				transform.TransformPoint(new Vector3(r.x + x, r.y + y, 0f)), transform.TransformPoint(new Vector3(r.x + x, r.y - y, 0f)) };
		}
	}

	protected override void SetLocalRect(Vector3 min, Vector3 max)
	{
		baseClipRegion = new Vector4((min.x + max.x) * 0.5f - clipOffset.x, (min.y + max.y) * 0.5f - clipOffset.y, max.x - min.x, max.y - min.y);
	}

	/// <summary>
	/// How far content spanning min..max (panel space) must move to sit right in the clip region: content larger
	/// than the region must cover it, smaller content must stay inside it.
	/// </summary>
	public Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
	{
		Vector4 r = finalClipRegion;
		return new Vector3(Constrain(min.x, max.x, r.x - r.z * 0.5f, r.x + r.z * 0.5f), Constrain(min.y, max.y, r.y - r.w * 0.5f, r.y + r.w * 0.5f), 0f);
	}

	static float Constrain(float min, float max, float areaMin, float areaMax)
	{
		bool larger = max - min > areaMax - areaMin;
		if (larger ? min > areaMin : min < areaMin) return areaMin - min;
		if (larger ? max < areaMax : max > areaMax) return areaMax - max;
		return 0f;
	}
}

public class UIProgressBar : MonoBehaviour
{
	[SerializeField] float mValue = 1f;
	public UIWidget foregroundWidget;
	public UIWidget backgroundWidget;

	public float value { get { return mValue; } set { mValue = Mathf.Clamp01(value); } }
}

/// <summary>Keeps the last paragraphHistory lines and shows them, one per line, in its label.</summary>
public class UITextList : MonoBehaviour
{
	public UILabel textLabel;
	public int paragraphHistory = 100;
	public List<string> lines = new List<string>();

	public void Add(string text)
	{
		lines.Add(text);
		if (lines.Count > paragraphHistory) lines.RemoveAt(0);
		Refresh();
	}

	public void Clear()
	{
		lines.Clear();
		Refresh();
	}

	void Refresh()
	{
		if (textLabel == null) textLabel = GetComponent<UILabel>();
		if (textLabel != null) textLabel.text = string.Join("\n", lines);
	}
}

/// <summary>Lays its children out in cells, row by row (Horizontal) or column by column (Vertical), downwards and to the right.</summary>
public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = true;
	public bool repositionNow;

	void LateUpdate()
	{
		if (repositionNow) Reposition();
	}

	public void Reposition()
	{
		repositionNow = false;
		int i = 0;
		foreach (Transform t in transform)
		{
			if (hideInactive && !t.gameObject.activeSelf) continue;
			int line = maxPerLine > 0 ? i / maxPerLine : 0, cell = maxPerLine > 0 ? i % maxPerLine : i;
			t.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * cell, -cellHeight * line, t.localPosition.z)
				: new Vector3(cellWidth * line, -cellHeight * cell, t.localPosition.z);
			i++;
		}
	}
}

/// <summary>An animated alpha: applied to the widget or panel beside it every frame.</summary>
public class AnimatedAlpha : MonoBehaviour
{
	public float alpha = 1f;

	void OnEnable() { LateUpdate(); }

	void LateUpdate()
	{
		UIRect r = GetComponent<UIWidget>();
		if (r == null) r = GetComponent<UIPanel>();
		if (r != null) r.alpha = alpha;
	}
}

/// <summary>An animated colour: applied to the widget beside it every frame.</summary>
public class AnimatedColor : MonoBehaviour
{
	public Color color = Color.white;

	void OnEnable() { LateUpdate(); }

	void LateUpdate()
	{
		UIWidget w = GetComponent<UIWidget>();
		if (w != null) w.color = color;
	}
}
