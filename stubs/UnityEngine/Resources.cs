// Stand-in for UnityEngine.Resources. Text data (json, txt, bytes) is read from src/Resources
// copied beside the program; a prefab is a placeholder built by convention (the component type
// asked for, or the MonoBehaviour class its last path segment names); missing art is blank.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public partial class TextAsset : Object
	{
		readonly byte[] _bytes;

		public TextAsset() : this(new byte[0]) { }

		internal TextAsset(byte[] bytes) { _bytes = bytes; }

		public string text { get { return System.Text.Encoding.UTF8.GetString(_bytes); } }
		public byte[] bytes { get { return _bytes; } }
	}

	public partial class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

		public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
	}

	public static partial class Resources
	{
		static readonly string[] TextExtensions = { ".json", ".txt", ".bytes", ".xml", ".csv" };
		static readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();

		static string FindFile(string path)
		{
			foreach (string ext in TextExtensions)
			{
				string f = Path.Combine(Engine.ResourcesPath, path + ext);
				if (File.Exists(f)) return f;
			}
			return null;
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = path + "|" + systemTypeInstance.FullName;
			if (_assets.TryGetValue(key, out Object cached) && cached) return cached;
			Object asset = Make(path, systemTypeInstance);
			if (asset != null) _assets[key] = asset;
			return asset;
		}

		static Object Make(string path, Type type)
		{
			string file = FindFile(path);
			string name = path.Substring(path.LastIndexOf('/') + 1);
			if (file != null && (type == typeof(Object) || type == typeof(TextAsset)))
				return new TextAsset(File.ReadAllBytes(file)) { name = name };
			if (type == typeof(TextAsset)) return null;
			if (type == typeof(GameObject) || type == typeof(Object) || typeof(Component).IsAssignableFrom(type))
			{
				var components = new List<Type>();
				if (typeof(Component).IsAssignableFrom(type) && type != typeof(Transform) && !type.IsAbstract) components.Add(type);
				Type named = Engine.BehaviourNamedBy(name);
				if (named != null && !components.Any(c => named.IsAssignableFrom(c))) components.Add(named);
				if (Engine.PrefabComponents.TryGetValue(path, out string[] more))
					foreach (string m in more) components.Add(Engine.FindBehaviour(m));
				GameObject prefab = Engine.NewPlaceholder(name, null, components.ToArray());
				Engine.FinishPlaceholder(prefab, false);
				return typeof(Component).IsAssignableFrom(type) ? (Object)prefab.GetComponent(type) : prefab;
			}
			if (typeof(ScriptableObject).IsAssignableFrom(type)) { var so = ScriptableObject.CreateInstance(type); so.name = name; return so; }
			if (!type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
			{
				var blank = (Object)Activator.CreateInstance(type);
				blank.name = name;
				return blank;
			}
			return null;
		}

		/// <summary>
		/// Gathers only components on the objects from Engine.AllObjects; Unity's version also
		/// returns loaded assets such as textures and materials.
		/// </summary>
		public static T[] FindObjectsOfTypeAll<T>() where T : Object
		{
			var list = new List<T>();
			foreach (GameObject go in Engine.AllObjects()) list.AddRange(go.GetComponents<T>());
			return list.ToArray();
		}

		public static void UnloadAsset(Object assetToUnload) { }

		/// <summary>
		/// Done at once; Unity's unload runs over later frames.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { _isDone = true }; }
	}
}
