/*
 * The program's settings, read from a JSON object (Global loads Resources config/config).
 */
using System;
using System.Collections;
using System.Globalization;

namespace AL
{
	public class Config
	{
		IDictionary _data;

		public Config(string json)
		{
			// Empty text, invalid JSON or a top level that is not an object all leave an empty
			// table, so every getter then returns its default.
			_data = Util.JsonDecode(json) as IDictionary ?? new Hashtable();
		}

		object Get(string key)
		{
			return _data.Contains(key) ? _data[key] : null;
		}

		public double GetNumber(string key, double defaultValue)
		{
			object value = Get(key);
			if (value == null)
				return defaultValue;
			// A key holding JSON null also gets the default; text such as "1.5" is parsed in the
			// invariant culture, and other text throws.
			return Convert.ToDouble(value, CultureInfo.InvariantCulture);
		}

		public string GetString(string key, string defaultValue)
		{
			object value = Get(key);
			return value == null ? defaultValue : Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		public IDictionary GetDictionary(string key, IDictionary defaultValue)
		{
			return Get(key) as IDictionary ?? defaultValue;
		}
	}
}
