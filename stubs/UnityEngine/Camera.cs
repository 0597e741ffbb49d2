// Stand-in for Unity's engine runtime (UnityEngine): Camera (main, orthographic and perspective screen/world maths; looks down +z).
using System;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public RenderTexture targetTexture;
		float aspectSet;

		public static Camera main
		{
			get
			{
				return Engine.SceneObjects.Where(go => go.tag == "MainCamera" && go.activeInHierarchy)
					.Select(go => go.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
			}
		}

		public float aspect
		{
			get { return aspectSet > 0 ? aspectSet : (float)Screen.width / Screen.height; }
			set { aspectSet = value; }
		}
		/// <summary>
		/// Render does nothing in this stub, while Unity's Camera.Render draws the camera's view at
		/// once, into targetTexture when one is set.
		/// </summary>
		public void Render() { }

		// Half the view's height at a depth in front of the camera.
		float HalfHeight(float depth) { return orthographic ? orthographicSize : depth * (float)Math.Tan(fieldOfView * Math.PI / 360); }

		Vector3 ToCamera(Vector3 world) { return transform.InverseTransformDirection(world - transform.position); }
		Vector3 FromCamera(Vector3 local) { return transform.position + transform.TransformDirection(local); }

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			var p = ToCamera(position);
			float h = HalfHeight(p.z);
			return new Vector3(0.5f + p.x / (2 * h * aspect), 0.5f + p.y / (2 * h), p.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float h = HalfHeight(position.z);
			return FromCamera(new Vector3((position.x - 0.5f) * 2 * h * aspect, (position.y - 0.5f) * 2 * h, position.z));
		}
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			var v = WorldToViewportPoint(position);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
		}
		public Ray ScreenPointToRay(Vector3 position)
		{
			var near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			var far = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane + 1));
			return new Ray(near, far - near);
		}
	}
}
