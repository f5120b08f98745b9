// Stand-in for UnityEngine.GameObject: components, hierarchy activity, Find and SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed partial class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal bool _activeSelf = true;
		// A popup made hidden, not yet shown once (the engine wakes it as the scene file left it).
		internal bool _waitsHidden;
		internal bool _building;
		Transform _transform;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, false, false)
		{
			Engine.AddRoot(this);
			Engine.Activate(this);
		}

		public GameObject(string name, params Type[] components) : this(name, false, false)
		{
			Engine.AddRoot(this);
			foreach (Type t in components) AddComponent(t);
			Engine.Activate(this);
		}

		// Made for the engine itself (Instantiate, placeholders): inactive for the loop until
		// Engine.Activate, so fields can be filled before Awake as Unity does.
		internal GameObject(string name, bool unused, bool rect)
		{
			this.name = name;
			_building = true;
			_transform = rect ? new RectTransform() : new Transform();
			_transform._gameObject = this;
			_components.Add(_transform);
		}

		/// <summary>
		/// Any string is stored here; in Unity, setting a tag that is not defined in the project
		/// throws.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public bool isStatic { get; set; }
		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return _transform; } }
		public bool activeSelf { get { return _activeSelf; } }
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = _transform; t != null; t = t._parent)
				{
					GameObject g = t._gameObject;
					if (!g._activeSelf || g._building || g._destroyed) return false;
				}
				return true;
			}
		}

		public bool CompareTag(string tag) { return this.tag == tag; }

		public void SetActive(bool value)
		{
			if (_activeSelf == value) return;
			bool was = activeInHierarchy;
			if (!value && was) Engine.Deactivating(this);
			_activeSelf = value;
			if (value && activeInHierarchy) Engine.Activate(this);
		}

		internal void ReplaceTransform(Transform t)
		{
			Transform old = _transform;
			t._gameObject = this;
			t.CopyLocal(old);
			t._parent = old._parent;
			if (old._parent != null) old._parent._children[old._parent._children.IndexOf(old)] = t;
			foreach (Transform c in old._children) { c._parent = t; t._children.Add(c); }
			old._children.Clear();
			_transform = t;
			_components[0] = t;
			old.MarkDestroyed();
		}

		internal Component CreateComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type))
			{
				if (_transform.GetType() == type) return _transform;
				ReplaceTransform((Transform)Activator.CreateInstance(type, true));
				return _transform;
			}
			// As the engine does, a script with no parameterless constructor is made without one.
			Component c = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? (Component)Activator.CreateInstance(type, true)
				: (Component)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
			c._gameObject = this;
			_components.Add(c);
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type r in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (r != null && GetComponent(r) == null) AddComponent(r);
			Component c = CreateComponent(componentType);
			if (activeInHierarchy && !(c is Transform)) Engine.AwakeComponent(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in _components)
				if (!c._destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in _components)
				if (!c._destroyed && c.GetType().Name == type) return c;
			return null;
		}

		public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }

		public Component[] GetComponents(Type type)
		{
			return _components.Where(c => !c._destroyed && type.IsInstanceOfType(c)).ToArray();
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }

		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			return GetComponentsInChildren(type, includeInactive).FirstOrDefault();
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
		}

		public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			var list = new List<Component>();
			Collect(this, type, includeInactive, list);
			return list.ToArray();
		}

		static void Collect(GameObject go, Type type, bool includeInactive, List<Component> list)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			list.AddRange(go.GetComponents(type));
			foreach (Transform c in go._transform._children.ToArray())
				Collect(c._gameObject, type, includeInactive, list);
		}

		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = _transform; t != null; t = t._parent)
			{
				Component c = t._gameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}

		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			for (Transform t = _transform; t != null; t = t._parent)
				if (includeInactive || t._gameObject.activeInHierarchy) list.AddRange(t._gameObject.GetComponents<T>());
			return list.ToArray();
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }

		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in _components.ToArray())
				if (c is MonoBehaviour mb && !c._destroyed)
					received |= Engine.Send(mb, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		/// <summary>
		/// The options argument is ignored and each object on the way up is sent
		/// DontRequireReceiver, so nothing is logged when no component receives; Unity logs an
		/// error under RequireReceiver.
		/// </summary>
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			for (Transform t = _transform; t != null; t = t._parent)
				t._gameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>
		/// The options argument is ignored, so a broadcast that nothing receives logs nothing here,
		/// unlike Unity under RequireReceiver.
		/// </summary>
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			foreach (MonoBehaviour mb in GetComponentsInChildren<MonoBehaviour>())
				Engine.Send(mb, methodName, parameter);
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string[] parts = name.Trim('/').Split('/');
				foreach (GameObject root in Engine.Roots())
				{
					if (root.name != parts[0] || !root.activeInHierarchy) continue;
					Transform t = parts.Length == 1 ? root.transform : root.transform.Find(string.Join("/", parts.Skip(1)));
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			foreach (GameObject go in Engine.AllObjects())
				if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}

		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

		public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Engine.AllObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
		}
	}
}
