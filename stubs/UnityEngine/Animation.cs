// Stand-in for Unity's engine runtime (UnityEngine): Animator (parameters), legacy Animation and AnimationClip (timed), ParticleSystem (particles kept, not simulated).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Animator parameters, legacy clip timing and particle lists are kept as plain state, and
	/// nothing is sampled or simulated: no particle moves or ages here, unlike Unity, where
	/// particles move and age.
	/// </summary>
	public class Animator : Behaviour
	{
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		public float speed = 1f;

		public void SetBool(string name, bool value) { bools[name] = value; }
		public bool GetBool(string name) { return bools.TryGetValue(name, out var v) && v; }
		public void SetFloat(string name, float value) { floats[name] = value; }
		public float GetFloat(string name) { return floats.TryGetValue(name, out var v) ? v : 0f; }
		// A trigger is a bool parameter that stays set until reset (there is no state machine to consume it).
		public void SetTrigger(string name) { bools[name] = true; }
	}

	public class AnimationClip : Object
	{
		public float length;
	}

	public class Animation : Behaviour
	{
		public AnimationClip clip;
		readonly Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
		AnimationClip playing;
		double startTime;

		public void AddClip(AnimationClip clip, string newName) { clips[newName] = clip; }
		public AnimationClip GetClip(string name)
		{
			return clips.TryGetValue(name, out var c) ? c : clip != null && clip.name == name ? clip : null;
		}

		// A clip plays for its length in scaled time; a clip with no length ends at once.
		public bool isPlaying { get { return playing != null && Time.timeD - startTime < playing.length; } }
		public bool IsPlaying(string name) { return isPlaying && GetClip(name) == playing; }

		public bool Play() { return Begin(clip); }
		public bool Play(string animation) { return Begin(GetClip(animation)); }
		/// <summary>
		/// The clip starts at once with no blend, unlike Unity, where CrossFade fades it in over
		/// 0.3 seconds by default.
		/// </summary>
		public void CrossFade(string animation) { Begin(GetClip(animation)); }
		public void Stop() { playing = null; }

		bool Begin(AnimationClip c)
		{
			if (c == null)
				return false;
			playing = c;
			startTime = Time.timeD;
			return true;
		}
	}

	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position;
			public Vector3 velocity;
			public float size;
			public float lifetime;
		}

		readonly List<Particle> particles = new List<Particle>();
		bool playing;
		public float startLifetime = 5f;
		public float startSize = 1f;

		public bool isPlaying { get { return playing; } }
		public int particleCount { get { return particles.Count; } }

		IEnumerable<ParticleSystem> Systems(bool withChildren)
		{
			return withChildren ? gameObject.GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
		}
		public void Play() { Play(true); }
		public void Play(bool withChildren) { foreach (var s in Systems(withChildren)) s.playing = true; }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { foreach (var s in Systems(withChildren)) s.playing = false; }
		public void Clear() { Clear(true); }
		public void Clear(bool withChildren) { foreach (var s in Systems(withChildren)) s.particles.Clear(); }

		public void Emit(int count)
		{
			for (int i = 0; i < count; i++)
				particles.Add(new Particle { position = transform.position, size = startSize, lifetime = startLifetime });
		}
		public int GetParticles(Particle[] buffer)
		{
			int n = System.Math.Min(buffer.Length, particles.Count);
			particles.CopyTo(0, buffer, 0, n);
			return n;
		}
		// Particles with no lifetime left are removed, as in Unity.
		public void SetParticles(Particle[] buffer, int size)
		{
			particles.Clear();
			particles.AddRange(buffer.Take(size).Where(p => p.lifetime > 0));
		}
	}
}
