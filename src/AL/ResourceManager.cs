/*
 * The resource index and the loading of resources by path. The index (a JSON list of
 * [id, path, size] rows, fetched by its id from the resource URL) fills resfiles (path -> id) and
 * ressizes (id -> size in bytes). A resource whose object has been downloaded into the persistent
 * store is read from there; otherwise the copy shipped with the program (Resources) is used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace AL
{
	public class ResourceManager
	{
		public static string rawImagePath = "raw/img/";
		public static string rawVoicePath = "raw/voice/";
		public static string rawFontPath = "raw/font/";

		public Hashtable resfiles = new Hashtable();
		public Dictionary<string, long> ressizes = new Dictionary<string, long>();

		public bool enableAssetBundle = false;
		public RuntimePlatform currentPlatform { get { return Application.platform; } }

		Dictionary<string, Texture2D> _textures = new Dictionary<string, Texture2D>();

		public void LoadIndex(string id, Action<bool> cb)
		{
			// The index object is always fetched again (overwrite), and cb, which must not be
			// null, gets false when the object is missing or is not a JSON list; the old tables
			// are then kept.
			PersistentStore.Inst.LoadJsonFromID(id, (obj) =>
			{
				IList rows = obj as IList;
				if (rows == null)
				{
					cb(false);
					return;
				}
				resfiles.Clear();
				ressizes.Clear();
				foreach (IList row in rows)
				{
					// A row ["a1", "raw/img/x.png", 2048] gives resfiles["raw/img/x.png"] = "a1"
					// and ressizes["a1"] = 2048; a later row with the same path or id wins.
					resfiles[(string)row[1]] = (string)row[0];
					ressizes[(string)row[0]] = Convert.ToInt64(row[2]);
				}
				cb(true);
			});
		}

		public string GetID(string path)
		{
			// Hashtable gives null for an unknown path, so a resource missing from the index has
			// no id and the loaders fall back to Resources.
			return path == null ? null : resfiles[path] as string;
		}

		public bool IsExistByID(string id)
		{
			return !string.IsNullOrEmpty(id) && File.Exists(PersistentStore.ObjDir + id);
		}

		public bool IsExistVoice(string path)
		{
			return IsExistByID(GetID(rawVoicePath + path));
		}

		public void AsyncLoadJsonFile(string path, Action<object> cb)
		{
			// The load runs when Global works through its queued tasks, not inside this call.
			Global.Inst.PushTask(() =>
			{
				string text = null;
				string id = GetID(path);
				if (IsExistByID(id))
				{
					text = Util.Utf8Decode(Util.ReadFile(PersistentStore.ObjDir + id));
				}
				else
				{
					// Resources paths carry no extension: "data/a.json" is loaded as "data/a".
					TextAsset asset = Resources.Load<TextAsset>(Path.ChangeExtension(path, null));
					if (asset != null)
						text = asset.text;
				}
				// cb gets null when neither copy exists or the text is not valid JSON.
				cb(text == null ? null : Util.JsonDecode(text));
			});
		}

		public Texture2D LoadTexture(string path, Action<Texture> cb = null)
		{
			Texture2D texture = null;
			// Results are cached by path, null included, so a path found nowhere is not searched
			// again until UnloadUnusedTexture removes the entry.
			if (!string.IsNullOrEmpty(path) && !_textures.TryGetValue(path, out texture))
			{
				string id = GetID(rawImagePath + path);
				if (IsExistByID(id))
				{
					// LoadImage replaces the 2x2 placeholder size with the image's own.
					texture = new Texture2D(2, 2);
					texture.LoadImage(Util.ReadFile(PersistentStore.ObjDir + id));
				}
				else
				{
					texture = Resources.Load<Texture2D>(Path.ChangeExtension(path, null));
				}
				_textures[path] = texture;
			}
			if (cb != null)
				cb(texture);
			return texture;
		}

		/// <summary>
		/// Only the downloaded object is tried, nothing is cached, and cb gets null when the object
		/// is absent.
		/// </summary>
		public void LoadTextureByID(string id, Action<Texture> cb)
		{
			Texture2D texture = null;
			if (IsExistByID(id))
			{
				texture = new Texture2D(2, 2);
				texture.LoadImage(Util.ReadFile(PersistentStore.ObjDir + id));
			}
			if (cb != null)
				cb(texture);
		}

		public void LoadVoice(string path, string name, Action<AudioClip> cb)
		{
			AudioClip clip = null;
			if (IsExistVoice(path))
				clip = new AudioClip { name = name };
			if (cb != null)
				cb(clip);
		}

		public void UnloadUnusedTexture(List<Texture> usedTextures)
		{
			// Keys are copied first because entries are removed during the loop.
			foreach (string path in new List<string>(_textures.Keys))
			{
				if (!usedTextures.Contains(_textures[path]))
					_textures.Remove(path);
			}
		}
	}
}
