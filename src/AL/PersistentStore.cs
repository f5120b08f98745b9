/*
 * The device's own files: GetPath names a file in the persistent data folder, ObjDir is the folder
 * of downloaded resource objects. An object is fetched by its id from the resource URL (set from
 * the server's seed) and kept in ObjDir; the callback gets its bytes, or null when it could not be
 * had, in a later frame and in the order the objects were asked for.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

namespace AL
{
	public class PersistentStore
	{
		static PersistentStore _inst = new PersistentStore();
		public static PersistentStore Inst { get { return _inst; } }

		static readonly HttpClient _http = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };

		public string url = string.Empty;

		Task _last = Task.CompletedTask;

		public static string GetPath(string name)
		{
			return Path.Combine(Application.persistentDataPath, name);
		}

		public static string ObjDir
		{
			get
			{
				string dir = Path.Combine(Application.persistentDataPath, "obj") + "/";
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		// overwrite: fetch the object again even when a copy is kept.
		public void DownloadObject(string id, Action<byte[]> cb, bool overwrite)
		{
			string path = ObjDir + id;
			string from = url + id;
			Task<byte[]> fetch = _last.ContinueWith(_ =>
			{
				if (!overwrite && File.Exists(path))
					return File.ReadAllBytes(path);
				try
				{
					using (HttpResponseMessage response = _http.Send(new HttpRequestMessage(HttpMethod.Get, from)))
					{
						if (!response.IsSuccessStatusCode)
							return null;
						byte[] data = response.Content.ReadAsByteArrayAsync().Result;
						Util.WriteFile(path, data, true);
						return data;
					}
				}
				catch (Exception)
				{
					return null;
				}
			}, TaskScheduler.Default);
			_last = fetch;
			Global.Inst.PushTask(() =>
			{
				if (cb != null)
					cb(fetch.Result);
			});
		}

		public void LoadJsonFromID(string id, Action<object> cb)
		{
			DownloadObject(id, (data) =>
			{
				if (cb != null)
					cb(data == null ? null : Util.JsonDecode(Util.Utf8Decode(data)));
			}, true);
		}
	}
}
