// Stand-in for the Unity engine's object model (UnityEngine.Object): names, identity, Destroy at
// the end of the frame, DestroyImmediate and Instantiate. No rendering; see Engine.cs for the loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public partial class Object
	{
		static int _nextId;
		readonly int _id = ++_nextId;
		string _name;
		internal bool _destroyed;
		internal bool _dontDestroy;

		public string name
		{
			get { return this is Component c && c._gameObject != null ? c._gameObject.name : _name; }
			set { if (this is Component c && c._gameObject != null) c._gameObject.name = value; else _name = value; }
		}

		public HideFlags hideFlags { get; set; }

		public int GetInstanceID() { return _id; }

		public override int GetHashCode() { return _id; }

		public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && _destroyed); }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o._destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			Engine.ScheduleDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }

		/// <summary>
		/// allowDestroyingAssets is ignored here; Unity refuses to destroy an asset unless it is
		/// true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (IsNull(obj)) return;
			Engine.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject._dontDestroy = true;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }

		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }

		public static Object[] FindObjectsOfType(Type type)
		{
			var list = new List<Object>();
			foreach (GameObject go in Engine.AllObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) list.Add(go);
				foreach (Component c in go._components)
					if (type.IsInstanceOfType(c)) list.Add(c);
			}
			return list.ToArray();
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Instantiate((Object)original, position, rotation);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object clone = Instantiate(original);
			Transform t = (clone as GameObject)?.transform ?? (clone as Component)?.transform;
			if (t != null) { t.position = position; t.rotation = rotation; }
			return clone;
		}

		public static Object Instantiate(Object original, Transform parent)
		{
			return Instantiate(original, parent, false);
		}

		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null) return Instantiate(original);
			// instantiateInWorldSpace is ignored: the copy takes the source's local values under
			// the parent, while Unity with true keeps the source's world position.
			GameObject copy = Cloner.Clone(src, parent);
			return original is Component ? copy.GetComponent(original.GetType()) : copy;
		}

		public static Object Instantiate(Object original)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null)
			{
				// The clone is a shallow copy that also copies the readonly _id, so it shares the
				// source's GetInstanceID and hash code; Unity gives every clone a new instance ID.
				Object o = (Object)original.MemberwiseClone();
				o.name = original.name + "(Clone)";
				return o;
			}
			GameObject copy = Cloner.Clone(src, null);
			return original is Component ? copy.GetComponent(original.GetType()) : copy;
		}

		internal void MarkDestroyed() { _destroyed = true; }
	}

	[Flags]
	public enum HideFlags { None = 0, HideAndDontSave = 61, DontSave = 52 }

	// Clones a GameObject tree: new objects, each component created anew with its serialized
	// fields copied and references into the tree remapped, as Unity's Instantiate does.
	static class Cloner
	{
		public static GameObject Clone(GameObject src, Transform parent)
		{
			var map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(src, map, parent, true);
			foreach (var pair in map)
				if (pair.Key is Component c && !(c is Transform))
					CopyFields(c, (Component)pair.Value, map);
			copy.name = src.name + "(Clone)";
			Engine.Activate(copy);
			return copy;
		}

		static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map, Transform parent, bool root)
		{
			var go = new GameObject(src.name, false, src.transform is RectTransform);
			go._activeSelf = src._activeSelf;
			go.tag = src.tag;
			go.layer = src.layer;
			map[src] = go;
			map[src.transform] = go.transform;
			Transform t = go.transform;
			t.CopyLocal(src.transform);
			if (parent != null) t.SetParentInternal(parent);
			else if (!root) { }
			foreach (Component c in src._components)
			{
				if (c is Transform) continue;
				Component n = go.CreateComponent(c.GetType());
				map[c] = n;
			}
			for (int i = 0; i < src.transform.childCount; i++)
				CopyTree(src.transform.GetChild(i).gameObject, map, t, false);
			if (parent == null && root) Engine.AddRoot(go);
			return go;
		}

		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral) return false;
			if (f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
		}

		internal static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (IsSerialized(f)) yield return f;
		}

		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			if (dst is Behaviour b) b._enabled = ((Behaviour)src)._enabled;
			// An animation's default clip is serialized with it.
			if (src is Animation a) ((Animation)dst).clip = a.clip;
			foreach (FieldInfo f in SerializedFields(src.GetType()))
				f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
			if (depth > 6) return v;
			if (v is Array a)
			{
				Array na = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
				return na;
			}
			if (v is IList list && t.IsGenericType)
			{
				var nl = (IList)Activator.CreateInstance(t);
				foreach (object e in list) nl.Add(CopyValue(e, map, depth + 1));
				return nl;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(Type.EmptyTypes) != null)
			{
				object n = Activator.CreateInstance(t);
				for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
					foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (IsSerialized(f)) f.SetValue(n, CopyValue(f.GetValue(v), map, depth + 1));
				return n;
			}
			// Any other object is shared by reference with the clone; Unity does not serialize
			// such a field, so Unity's clone keeps its own initial value.
			return v;
		}
	}
}
