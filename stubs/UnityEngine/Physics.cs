// Stand-in for Unity's engine runtime (UnityEngine): colliders, trigger overlaps checked each frame, Physics.RaycastAll.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Collider : Component
	{
		internal bool enabledFlag = true;
		public bool enabled { get { return enabledFlag; } set { enabledFlag = value; } }
		public bool isTrigger;
		public Bounds bounds { get { WorldBox(out var min, out var max); return new Bounds((min + max) * 0.5f, max - min); } }
		internal virtual void WorldBox(out Vector3 min, out Vector3 max) { min = max = transform.position; }
		internal bool Live { get { return !destroyed && enabledFlag && gameObject.activeInHierarchy && gameObject.InScene; } }

		// World axis-aligned box around the local box (corners taken through the transform).
		internal void Corners(Vector3 center, Vector3 size, out Vector3 min, out Vector3 max)
		{
			min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
			max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
			for (int i = 0; i < 8; i++)
			{
				var p = transform.TransformPoint(center + new Vector3(((i & 1) - 0.5f) * size.x, ((i >> 1 & 1) - 0.5f) * size.y, ((i >> 2 & 1) - 0.5f) * size.z));
				min = Physics.Min(min, p);
				max = Physics.Max(max, p);
			}
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
		internal override void WorldBox(out Vector3 min, out Vector3 max) { Corners(center, size, out min, out max); }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }
		internal float WorldRadius
		{
			get { var s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); }
		}
		internal override void WorldBox(out Vector3 min, out Vector3 max)
		{
			var r = new Vector3(WorldRadius, WorldRadius, WorldRadius);
			min = WorldCenter - r;
			max = WorldCenter + r;
		}
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
	}

	public static class Physics
	{
		internal static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		// Colliders against their world bounds (spheres exactly), every hit along the ray.
		public static RaycastHit[] RaycastAll(Ray ray)
		{
			var hits = new List<RaycastHit>();
			Vector3 o = ray.origin, d = ray.direction * (1f / (float)Math.Sqrt(ray.direction.sqrMagnitude));
			// Every enabled collider in the scene is tested whatever its layer, while Unity's
			// RaycastAll with no mask skips the Ignore Raycast layer.
			foreach (var c in Colliders())
			{
				float t;
				if (c is SphereCollider s)
				{
					var oc = o - s.WorldCenter;
					float b = oc.x * d.x + oc.y * d.y + oc.z * d.z, disc = b * b - (oc.sqrMagnitude - s.WorldRadius * s.WorldRadius);
					if (disc < 0 || (t = -b - MathF.Sqrt(disc)) < 0 && (t = -b + MathF.Sqrt(disc)) < 0)
						continue;
				}
				else
				{
					c.WorldBox(out var min, out var max);
					float near = 0, far = float.MaxValue;
					for (int i = 0; i < 3 && near <= far; i++)
						if (Math.Abs(At(d, i)) < 1e-9f)
						{
							if (At(o, i) < At(min, i) || At(o, i) > At(max, i))
								far = -1;
						}
						else
						{
							float t1 = (At(min, i) - At(o, i)) / At(d, i), t2 = (At(max, i) - At(o, i)) / At(d, i);
							near = Math.Max(near, Math.Min(t1, t2));
							far = Math.Min(far, Math.Max(t1, t2));
						}
					if (near > far)
						continue;
					t = near;
				}
				hits.Add(new RaycastHit { collider = c, point = o + d * t, distance = t });
			}
			return hits.ToArray();
		}

		static float At(Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }
		internal static Vector3 Min(Vector3 a, Vector3 b) { return new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z)); }
		internal static Vector3 Max(Vector3 a, Vector3 b) { return new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z)); }

		static List<Collider> Colliders()
		{
			return Engine.objects.Where(go => go.activeInHierarchy && go.InScene).SelectMany(go => go.components).OfType<Collider>().Where(c => c.enabledFlag).ToList();
		}

		// Exact test for two colliders whose world boxes overlap.
		static bool Overlap(Collider a, Collider b)
		{
			if (a is SphereCollider sa && b is SphereCollider sb)
				return (sa.WorldCenter - sb.WorldCenter).sqrMagnitude <= (sa.WorldRadius + sb.WorldRadius) * (sa.WorldRadius + sb.WorldRadius);
			var s = a as SphereCollider ?? b as SphereCollider;
			// Two non-sphere colliders count as overlapping as soon as their world axis-aligned
			// boxes meet, while Unity tests the rotated boxes themselves, so rotated boxes can
			// touch here before they would in Unity.
			if (s == null)
				return true;
			(s == a ? b : a).WorldBox(out var min, out var max);
			var c = s.WorldCenter;
			return (Min(Max(c, min), max) - c).sqrMagnitude <= s.WorldRadius * s.WorldRadius;
		}

		// Each frame after Start and before Update: OnTriggerEnter for new overlaps, OnTriggerExit for ended ones.
		internal static void Tick()
		{
			var all = Colliders();
			var min = new Vector3[all.Count];
			var max = new Vector3[all.Count];
			for (int i = 0; i < all.Count; i++)
				all[i].WorldBox(out min[i], out max[i]);
			var now = new HashSet<(Collider, Collider)>();
			// Any two overlapping colliders on different objects get trigger messages, with or
			// without isTrigger and with no Rigidbody needed, while Unity sends OnTriggerEnter
			// only when one of the pair is a trigger and a Rigidbody is involved.
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
					if (min[i].x <= max[j].x && min[j].x <= max[i].x && min[i].y <= max[j].y && min[j].y <= max[i].y && min[i].z <= max[j].z && min[j].z <= max[i].z
						&& !ReferenceEquals(all[i].gameObject, all[j].gameObject) && Overlap(all[i], all[j]))
						now.Add(all[i].id < all[j].id ? (all[i], all[j]) : (all[j], all[i]));
			touching.RemoveWhere(p => !p.Item1.Live || !p.Item2.Live);
			foreach (var p in touching.Where(p => !now.Contains(p)).ToList())
			{
				touching.Remove(p);
				Notify(p, "OnTriggerExit");
			}
			foreach (var p in now)
				if (touching.Add(p))
					Notify(p, "OnTriggerEnter");
		}

		static void Notify((Collider, Collider) p, string message)
		{
			if (p.Item1.Live && p.Item2.Live)
			{
				Deliver(p.Item1, p.Item2, message);
				Deliver(p.Item2, p.Item1, message);
			}
		}

		// Every MonoBehaviour of the object gets it, enabled or not (as in Unity), with the other object's collider.
		static void Deliver(Collider self, Collider other, string message)
		{
			if (!self.gameObject.activeInHierarchy)
				return;
			foreach (var c in self.gameObject.components.ToArray())
				if (!c.destroyed)
					Engine.Send(c, message, other, true);
		}
	}
}
