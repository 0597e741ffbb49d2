// Stand-in for Vectrosity (namespace Vectrosity): VectorLine with its canvases and the points it is given; drawing shows nothing.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
	public enum LineType { Continuous }
	public enum Joins { Weld }
	public enum EndCap { Mirror }

	public class VectorLine
	{
		static Canvas canvas2D, canvas3DObj;
		public static Canvas canvas { get { return MakeCanvas(ref canvas2D, "VectorCanvas"); } }
		public static Canvas canvas3D { get { return MakeCanvas(ref canvas3DObj, "VectorCanvas3D"); } }

		public string name;
		public List<Vector3> points3;
		public Material material;
		public float lineWidth;
		public LineType lineType;
		public Joins joins;
		public string endCap;
		public int drawStart;
		public bool active = true;

		public VectorLine(string name, List<Vector3> points, Material material, float width, LineType lineType, Joins joins)
		{
			this.name = name;
			points3 = points;
			this.material = material;
			lineWidth = width;
			this.lineType = lineType;
			this.joins = joins;
		}

		public VectorLine(string name, Vector3[] points, Material material, float width, LineType lineType, Joins joins)
			: this(name, new List<Vector3>(points), material, width, lineType, joins) { }

		public void Draw3D() { }

		public static void SetCanvasCamera(Camera camera) { }

		/// <summary>
		/// Nothing is stored here. Vectrosity's SetEndCap registers the cap under its name, for
		/// lines whose endCap names it.
		/// </summary>
		public static void SetEndCap(string name, EndCap type, Material material, float offset, params Texture2D[] textures) { }

		static Canvas MakeCanvas(ref Canvas c, string name)
		{
			if (c == null) c = new GameObject(name).AddComponent<Canvas>();
			return c;
		}
	}
}
