// Stand-in for Unity's engine runtime (UnityEngine): Engine, not a Unity API: the start program's handle on the runtime (scene, lifecycle, frames).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static partial class Engine
	{
		public static float StepSeconds = 1f / 30f;
		// Exceptions thrown by game code that the engine caught and logged, as Unity does (it goes on with the frame).
		public static readonly List<Exception> Exceptions = new List<Exception>();

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		internal static int loading, building;

		public static IEnumerable<GameObject> SceneObjects { get { return objects.Where(go => go.InScene).ToList(); } }
		public static GameObject Find(string name) { return SceneObjects.FirstOrDefault(go => go.name == name); }

		public static void Reset(string persistentDataPath)
		{
			foreach (var go in objects)
			{
				go.destroyed = true;
				go.components.ForEach(c => c.destroyed = true);
			}
			objects.Clear();
			destroyQueue.Clear();
			coroutines.Clear();
			invokes.Clear();
			Exceptions.Clear();
			Physics.touching.Clear();
			loading = building = 0;
			endOfFrame = false;
			StepSeconds = 1f / 30f;
			Time.Reset();
			Input.EndFrame();
			RenderTexture.active = null;
			Screen.width = 1080;
			Screen.height = 1920;
			Screen.dpi = 326f;
			Application.OpenedURLs.Clear();
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			Application.persistentDataPath = persistentDataPath;
			PlayerPrefs.Reload();
			Random.InitState(0);
		}

		public static void BeginLoad() { loading++; }
		public static void EndLoad()
		{
			if (--loading > 0)
				return;
			foreach (var go in objects.ToArray())
				foreach (var c in go.components.ToArray())
					UpdateState(c);
			DestroyPending();
		}

		public static GameObject CreatePrefab(string name) { return new GameObject(name) { prefabRoot = true }; }

		public static void Step()
		{
			Time.frameCount++;
			Time.unscaledDeltaTime = StepSeconds;
			Time.deltaTime = StepSeconds * Time.timeScale;
			Time.unscaledTimeD += StepSeconds;
			Time.timeD += Time.deltaTime;
			var live = objects.Where(go => go.InScene).SelectMany(go => go.components).OfType<MonoBehaviour>().Where(mb => mb.enabledState).ToList();
			foreach (var mb in live)
				if (mb.enabledState && !mb.started)
				{
					mb.started = true;
					Send(mb, "Start", null, false);
				}
			// Physics steps before Update, as Unity's fixed update does, so objects made last frame have had their Start.
			Physics.Tick();
			// Physics ticks exactly once per Step here, whatever StepSeconds is, while Unity runs
			// its fixed update zero or several times in a frame to match elapsed time to its fixed
			// timestep.
			foreach (var mb in live)
				if (mb.enabledState && mb.started)
					Send(mb, "Update", null, false);
			RunCoroutines();
			foreach (var mb in live)
				if (mb.enabledState && mb.started)
					Send(mb, "LateUpdate", null, false);
			RunEndOfFrame();
			DestroyPending();
			Input.EndFrame();
		}

		static void DestroyPending()
		{
			while (destroyQueue.Count > 0)
			{
				var o = destroyQueue[0];
				destroyQueue.RemoveAt(0);
				DestroyNow(o);
			}
		}

		public static void Run(float seconds)
		{
			for (double end = Time.unscaledTimeD + seconds - 1e-4; Time.unscaledTimeD < end; )
				Step();
		}

		public static void Quit()
		{
			// Only OnApplicationQuit is sent here; Unity, on quitting, goes on to disable and
			// destroy the scene's objects, which sends OnDisable and OnDestroy as well.
			foreach (var c in LiveBehaviours())
				Send(c, "OnApplicationQuit", null, false);
			PlayerPrefs.Save();
		}

		public static void ApplicationPause(bool paused)
		{
			foreach (var c in LiveBehaviours())
				Send(c, "OnApplicationPause", paused, true);
		}

		static List<MonoBehaviour> LiveBehaviours()
		{
			return objects.Where(go => go.InScene).SelectMany(go => go.components).OfType<MonoBehaviour>().Where(mb => mb.awoken).ToList();
		}

		// Brings one component to the state its object and flag call for: Awake once when first active, OnEnable/OnDisable on change.
		internal static void UpdateState(Component c)
		{
			var go = c.gameObject;
			if (c.destroyed || loading > 0 || building > 0 || !go.InScene)
				return;
			bool active = go.activeInHierarchy;
			if (active && !c.awoken)
			{
				c.awoken = true;
				Send(c, "Awake", null, false);
				active = go.activeInHierarchy;
			}
			bool on = active && c.awoken && !c.destroyed && (!(c is Behaviour b) || b.enabledFlag);
			if (on != c.enabledState)
			{
				c.enabledState = on;
				Send(c, on ? "OnEnable" : "OnDisable", null, false);
			}
			if (!active && c is MonoBehaviour mb)
				StopCoroutines(mb, co => true);
		}

		// The object and everything under it, in hierarchy order.
		internal static void Refresh(GameObject go)
		{
			foreach (var c in go.components.ToArray())
				UpdateState(c);
			foreach (var child in go.transform.children.ToArray())
				Refresh(child.gameObject);
		}

		internal static void DestroyNow(Object o)
		{
			if (o.destroyed)
				return;
			if (o is GameObject go)
			{
				var all = go.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).ToList();
				foreach (var g in all)
					foreach (var c in g.components.ToArray())
						if (c.enabledState)
						{
							c.enabledState = false;
							Send(c, "OnDisable", null, false);
						}
				foreach (var g in all)
				{
					foreach (var c in g.components.ToArray())
						Forget(c);
					g.destroyed = true;
					objects.Remove(g);
				}
				go.transform.SetParentRaw(null);
			}
			else if (o is Transform)
				Debug.LogError("Destroying the transform component is not allowed.");
			else if (o is Component c)
			{
				if (c.enabledState)
				{
					c.enabledState = false;
					Send(c, "OnDisable", null, false);
				}
				Forget(c);
				c.gameObject.components.Remove(c);
			}
			else
				o.destroyed = true;
		}

		static void Forget(Component c)
		{
			if (c.awoken)
				Send(c, "OnDestroy", null, false);
			c.destroyed = true;
			if (c is MonoBehaviour mb)
			{
				StopCoroutines(mb, co => true);
				invokes.RemoveAll(i => ReferenceEquals(i.owner, mb));
			}
		}

		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		// The most-derived declaration of a method by name (any access), walking base types down to MonoBehaviour.
		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out var found))
				return found;
			for (var t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name && m.GetParameters().Length <= 1).OrderByDescending(m => m.GetParameters().Length).FirstOrDefault();
			return methods[(type, name)] = found;
		}

		// Calls a message on one MonoBehaviour if it has it; false when it has none.
		internal static bool Send(Component c, string name, object arg, bool hasArg)
		{
			var m = c is MonoBehaviour ? FindMethod(c.GetType(), name) : null;
			if (m == null)
				return false;
			var ps = m.GetParameters();
			object[] args = null;
			if (ps.Length == 1)
				args = new[] { hasArg || arg != null ? arg : ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null };
			// Any message whose method returns an IEnumerator is run as a coroutine here,
			// including Awake and Update, while Unity does not run Awake or Update as coroutines.
			try { if (m.Invoke(c, args) is System.Collections.IEnumerator routine) StartCoroutine((MonoBehaviour)c, routine, null); }
			catch (TargetInvocationException e) { Report(e.InnerException); }
			catch (ArgumentException e) { Report(e); }
			return true;
		}

		// SendMessage: every MonoBehaviour of an active object, enabled or not.
		internal static bool SendToObject(GameObject go, string name, object arg)
		{
			if (!go.activeInHierarchy && go.InScene)
				return false;
			bool any = false;
			foreach (var c in go.components.ToArray())
				if (!c.destroyed)
					any |= Send(c, name, arg, arg != null);
			return any;
		}

		internal static void Report(Exception e)
		{
			Exceptions.Add(e);
			Debug.LogException(e);
		}
	}
}
