// Stand-in for Unity's engine runtime (UnityEngine): yield instructions, Coroutine and the engine's coroutine and Invoke scheduling.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal enum Wait { Frame, Seconds, EndOfFrame, Nested }
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string method;
		internal bool done;
		internal Wait wait;
		internal int frame;     // frame in which it yielded (resumes in a later one; end of frame: in this one or later)
		internal double until;  // scaled time to wait for
		internal Coroutine nested;
	}

	public static partial class Engine
	{
		internal class Invocation
		{
			public MonoBehaviour owner;
			public string method;
			public double due;
			public float rate;
			public int frame;
		}

		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		static bool endOfFrame;
		const double Epsilon = 1e-4;

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
		{
			if (routine == null)
				return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = owner, routine = routine, method = method };
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (var co in coroutines.Where(c => ReferenceEquals(c.owner, owner) && which(c)).ToList())
			{
				co.done = true;
				coroutines.Remove(co);
			}
		}

		// Runs the routine up to its next yield and notes what it waits for.
		static void Advance(Coroutine co)
		{
			bool more;
			try { more = co.routine.MoveNext(); }
			catch (Exception e) { Report(e); more = false; }
			if (!more || co.done)
			{
				co.done = true;
				coroutines.Remove(co);
				return;
			}
			object y = co.routine.Current;
			co.frame = Time.frameCount + (endOfFrame && y is WaitForEndOfFrame ? 1 : 0);
			co.wait = Coroutine.Wait.Frame;
			if (y is WaitForSeconds w)
			{
				co.wait = Coroutine.Wait.Seconds;
				co.until = Time.timeD + w.seconds;
			}
			else if (y is WaitForEndOfFrame)
				co.wait = Coroutine.Wait.EndOfFrame;
			else if (y is Coroutine || y is IEnumerator)
			{
				co.wait = Coroutine.Wait.Nested;
				co.nested = y as Coroutine ?? StartCoroutine(co.owner, (IEnumerator)y, null);
			}
		}

		// After Update: coroutines whose wait is over, then due invokes.
		static void RunCoroutines()
		{
			foreach (var co in coroutines.ToArray())
			{
				if (co.done || co.frame >= Time.frameCount)
					continue;
				if (co.wait == Coroutine.Wait.Frame || co.wait == Coroutine.Wait.Seconds && Time.timeD + Epsilon >= co.until
					|| co.wait == Coroutine.Wait.Nested && (co.nested == null || co.nested.done))
					Advance(co);
			}
			foreach (var inv in invokes.ToArray())
			{
				if (!invokes.Contains(inv) || inv.frame >= Time.frameCount || Time.timeD + Epsilon < inv.due)
					continue;
				if (inv.rate > 0)
					inv.due += inv.rate;
				else
					invokes.Remove(inv);
				if (!inv.owner.destroyed)
					Send(inv.owner, inv.method, null, false);
			}
		}

		static void RunEndOfFrame()
		{
			endOfFrame = true;
			foreach (var co in coroutines.ToArray())
				if (!co.done && co.wait == Coroutine.Wait.EndOfFrame && co.frame <= Time.frameCount)
					Advance(co);
			endOfFrame = false;
		}
	}
}
