// Stand-in for Unity's engine runtime (UnityEngine): Object (null-on-destroy equality, Instantiate with hierarchy cloning, Destroy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int lastId;
		internal int id = ++lastId;
		internal bool destroyed;
		string objName = "";

		public Object() { }

		public virtual string name { get { return objName; } set { objName = value; } }
		/// <summary>
		/// Gives the bare type name, while Unity's ToString shows the namespace-qualified one, such
		/// as UnityEngine.GameObject.
		/// </summary>
		public override string ToString() { return name + " (" + GetType().Name + ")"; }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
		public override int GetHashCode() { return id; }

		static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static void Destroy(Object obj) { if (!IsNull(obj)) Engine.destroyQueue.Add(obj); }
		/// <summary>
		/// Does nothing here, while in Unity the object would survive the next scene load.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) { }

		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, null, null); }
		public static Object Instantiate(Object original) { return Clone(original, null, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, null, position, rotation); }
		public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent, null, null); }

		// Copies a GameObject hierarchy (or a component's hierarchy, answering the clone's matching component), then wakes it.
		static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
			if (srcRoot == null)
			{
				var copy = original is Material m ? new Material(m) : (Object)original.MemberwiseClone();
				copy.id = ++lastId;
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			var pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root;
			Engine.building++;
			try
			{
				root = CloneTree(srcRoot, map, pairs);
				root.name = srcRoot.name + "(Clone)";
				foreach (var p in pairs)
					CopyFields(p.Key, p.Value, map);
				if (parent != null)
					root.transform.SetParentRaw(parent);
				else if (!position.HasValue)
				{
					position = srcRoot.transform.position;
					rotation = srcRoot.transform.rotation;
				}
				if (position.HasValue)
				{
					root.transform.position = position.Value;
					root.transform.rotation = rotation.Value;
				}
			}
			finally { Engine.building--; }
			Engine.Refresh(root);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			var go = new GameObject(src.name);
			go.tag = src.tag;
			go.layer = src.layer;
			go.activeSelf = src.activeSelf;
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			foreach (var c in src.components)
			{
				if (c is Transform)
					continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(copy);
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (var child in src.transform.children)
				CloneTree(child.gameObject, map, pairs).transform.SetParentRaw(go.transform);
			return go;
		}

		const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// What Unity serializes: primitives, strings, enums, Objects, its own value types and [Serializable] classes, arrays and Lists of those.
		static bool CanSerialize(Type t)
		{
			if (t.IsPrimitive || t == typeof(string) || t.IsEnum || typeof(Object).IsAssignableFrom(t))
				return true;
			if (t.IsArray)
				return t.GetArrayRank() == 1 && CanSerialize(t.GetElementType());
			if (t.IsGenericType)
				return t.GetGenericTypeDefinition() == typeof(List<>) && CanSerialize(t.GetGenericArguments()[0]);
			return !t.IsAbstract && !t.IsInterface && (t.Namespace == "UnityEngine" || t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System"));
		}

		// MonoBehaviours: public fields not [NonSerialized] and [SerializeField] ones; built-in components: all their own fields.
		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			if (src is Behaviour b)
				((Behaviour)dst).enabledFlag = b.enabledFlag;
			bool all = !(src is MonoBehaviour);
			for (var t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				CopyDeclared(t, src, dst, map, all, 0);
		}

		static void CopyDeclared(Type t, object src, object dst, Dictionary<Object, Object> map, bool all, int depth)
		{
			foreach (var f in t.GetFields(InstanceFields))
				if (!typeof(Delegate).IsAssignableFrom(f.FieldType) && (all || !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false)
					&& (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && CanSerialize(f.FieldType)))
					f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum)
				return v;
			if (v is Object o)
				return map.TryGetValue(o, out var m) ? m : o;
			if (v is Delegate || depth > 10)
				return null;
			var t = v.GetType();
			if (v is Array a)
			{
				var copy = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
					copy.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
				return copy;
			}
			if (v is IList || v is IDictionary)
			{
				var copy = Activator.CreateInstance(t);
				if (v is IList list)
					foreach (var item in list)
						((IList)copy).Add(CopyValue(item, map, depth + 1));
				else
					foreach (DictionaryEntry e in (IDictionary)v)
						((IDictionary)copy).Add(CopyValue(e.Key, map, depth + 1), CopyValue(e.Value, map, depth + 1));
				return copy;
			}
			bool unityType = t.Namespace == "UnityEngine";
			if (unityType && t.IsValueType || !unityType && !CanSerialize(t))
				return v;
			var clone = t.IsValueType || t.GetConstructor(InstanceFields, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
			for (var bt = t; bt != null && bt != typeof(object) && bt != typeof(ValueType); bt = bt.BaseType)
				CopyDeclared(bt, v, clone, map, unityType, depth + 1);
			return clone;
		}
	}
}
