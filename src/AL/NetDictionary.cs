/*
 * A keyed collection of server records. UpdateValue applies one record as the server sends it:
 * a new key creates the element (through a static Create(IDictionary) on the element type when
 * there is one) and raises OnNew; a known key has the sent fields merged in and raises OnUpdated;
 * a null record removes the key and raises OnUpdated with a null element. Filled elements that are
 * NetElements get OnUpdated called. UpdateValues applies a table of records, key by key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace AL
{
	public class NetDictionary<K, V> : Dictionary<K, V>
	{
		public event Action<K, V> OnNew;
		public event Action<K, V> OnUpdated;

		public void UpdateValue(object k, IDictionary d)
		{
			K key = (K)Util.CastValue(typeof(K), k);
			V value;
			if (d == null)
			{
				if (!Remove(key))
					return;
				if (OnUpdated != null)
					OnUpdated(key, default(V));
				return;
			}
			if (TryGetValue(key, out value))
			{
				Util.GetFields(value, d);
				if (value is NetElement)
					(value as NetElement).OnUpdated();
				if (OnUpdated != null)
					OnUpdated(key, value);
				return;
			}
			value = Create(d);
			Util.GetFields(value, d);
			this[key] = value;
			if (value is NetElement)
				(value as NetElement).OnUpdated();
			if (OnNew != null)
				OnNew(key, value);
		}

		public void UpdateValues(IDictionary d)
		{
			if (d == null)
				return;
			foreach (DictionaryEntry entry in d)
				UpdateValue(entry.Key, entry.Value as IDictionary);
		}

		static V Create(IDictionary d)
		{
			MethodInfo create = typeof(V).GetMethod("Create", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(IDictionary) }, null);
			if (create != null && typeof(V).IsAssignableFrom(create.ReturnType))
				return (V)create.Invoke(null, new object[] { d });
			return (V)Activator.CreateInstance(typeof(V), true);
		}
	}
}
