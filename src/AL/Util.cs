/*
 * Helpers of the AL framework: JSON text to and from IDictionary (Dictionary<string, object>),
 * IList (List<object>), long, double, string and bool; objects filled from decoded JSON by field
 * name (GetFields, GetDictFields, GetListFields, CastValue); files, UTF-8, Base64, SHA-1; the
 * ALE transform that private.json and appData.txt are stored with (ALEDecode undoes ALEEncode);
 * message arguments (mkargs) and the clock (Millis, in milliseconds, moving with game time).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace AL
{
	public class Util
	{
		static readonly long _startMillis = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

		public static long Millis
		{
			// Wall-clock milliseconds at Util's first use, plus Unity's seconds since start times
			// 1000; 1.25 s adds 1250.
			get { return _startMillis + (long)(Time.realtimeSinceStartup * 1000.0); }
		}

		public static object[] mkargs(params object[] args)
		{
			return args;
		}

		public static int RandInt()
		{
			// Unity's integer Range excludes its maximum, so int.MaxValue never comes back.
			return UnityEngine.Random.Range(int.MinValue, int.MaxValue);
		}

		public static long SwapBit(long value, int i, int j)
		{
			long bi = (value >> i) & 1L;
			long bj = (value >> j) & 1L;
			// When the bits differ, both are flipped: value 5 (0101) with i 0 and j 1 gives 6
			// (0110); equal bits leave value unchanged.
			if (bi != bj)
				value ^= (1L << i) | (1L << j);
			return value;
		}

		public static void CheckException(Action action)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		#region text and files
		public static byte[] Utf8Encode(string str)
		{
			return str == null ? null : Encoding.UTF8.GetBytes(str);
		}

		public static string Utf8Decode(byte[] bytes)
		{
			return bytes == null ? null : Encoding.UTF8.GetString(bytes);
		}

		public static byte[] Base64Decode(string str)
		{
			// Null or empty text gives an empty array, not null; malformed Base64 throws.
			return string.IsNullOrEmpty(str) ? new byte[0] : Convert.FromBase64String(str);
		}

		public static string ToSHA1(string str)
		{
			using (var sha1 = System.Security.Cryptography.SHA1.Create())
			{
				// Null hashes as empty text; the 20-byte digest becomes 40 lowercase hex digits.
				byte[] hash = sha1.ComputeHash(Encoding.UTF8.GetBytes(str ?? string.Empty));
				var sb = new StringBuilder(hash.Length * 2);
				foreach (byte b in hash)
					sb.Append(b.ToString("x2"));
				return sb.ToString();
			}
		}

		// Each byte is XORed with a key that moves with its position, so the same call undoes it.
		public static byte[] ALEEncode(byte[] bytes)
		{
			if (bytes == null)
				return null;
			byte[] result = new byte[bytes.Length];
			for (int i = 0; i < bytes.Length; i++)
				result[i] = (byte)(bytes[i] ^ (0xA7 + i * 29));
			return result;
		}

		public static byte[] ALEDecode(byte[] bytes)
		{
			return ALEEncode(bytes);
		}

		public static byte[] ReadFile(string path)
		{
			return File.Exists(path) ? File.ReadAllBytes(path) : null;
		}

		public static string ReadText(string path)
		{
			return File.Exists(path) ? File.ReadAllText(path) : null;
		}

		// safe: writes a temporary file first and then puts it in place.
		public static void WriteFile(string path, byte[] bytes, bool safe = false)
		{
			// Missing folders on the way to the file are created; a bare file name has no folder
			// part to create.
			string dir = Path.GetDirectoryName(path);
			if (!string.IsNullOrEmpty(dir))
				Directory.CreateDirectory(dir);
			if (!safe)
			{
				File.WriteAllBytes(path, bytes);
				return;
			}
			// The target is replaced only after the whole temporary file is written; a leftover
			// .tmp is simply overwritten.
			string tmp = path + ".tmp";
			File.WriteAllBytes(tmp, bytes);
			File.Move(tmp, path, true);
		}
		#endregion

		#region JSON
		public static object JsonDecode(string json)
		{
			if (string.IsNullOrEmpty(json))
				return null;
			// Any parse error, including reading past the end of truncated text, is caught, logged
			// and returned as null, the same result as JSON null.
			try
			{
				int pos = 0;
				object value = ParseValue(json, ref pos);
				SkipSpace(json, ref pos);
				// Text after a complete value is an error: "1 2" fails, while trailing whitespace
				// is allowed.
				if (pos != json.Length)
					throw new FormatException("unexpected text at " + pos);
				return value;
			}
			catch (Exception e)
			{
				Debug.LogWarning(Logger.Write("JsonDecode failed", e.Message));
				return null;
			}
		}

		public static string JsonEncode(Dictionary<object, object> dict)
		{
			return JsonEncode2(dict);
		}

		public static string JsonEncode2(object obj)
		{
			var sb = new StringBuilder();
			WriteValue(sb, obj);
			return sb.ToString();
		}

		static void SkipSpace(string s, ref int pos)
		{
			while (pos < s.Length && char.IsWhiteSpace(s[pos]))
				pos++;
		}

		/// <summary>
		/// Recursive descent that advances pos past the value it returns: objects become
		/// Dictionary&lt;string, object&gt;, arrays List&lt;object&gt;.
		/// </summary>
		static object ParseValue(string s, ref int pos)
		{
			SkipSpace(s, ref pos);
			if (pos >= s.Length)
				throw new FormatException("unexpected end");
			char c = s[pos];
			if (c == '{')
			{
				var dict = new Dictionary<string, object>();
				pos++;
				SkipSpace(s, ref pos);
				// Empty containers return at once; if the text ends here, s[pos] throws and
				// JsonDecode reports it.
				if (s[pos] == '}') { pos++; return dict; }
				while (true)
				{
					SkipSpace(s, ref pos);
					string key = ParseString(s, ref pos);
					SkipSpace(s, ref pos);
					if (s[pos++] != ':')
						throw new FormatException("':' expected at " + (pos - 1));
					dict[key] = ParseValue(s, ref pos);
					SkipSpace(s, ref pos);
					// Only ',' or the closing brace may follow a member; {"a":1,} fails when
					// ParseString meets '}'.
					char next = s[pos++];
					if (next == '}')
						return dict;
					if (next != ',')
						throw new FormatException("',' expected at " + (pos - 1));
				}
			}
			if (c == '[')
			{
				var list = new List<object>();
				pos++;
				SkipSpace(s, ref pos);
				if (s[pos] == ']') { pos++; return list; }
				while (true)
				{
					list.Add(ParseValue(s, ref pos));
					SkipSpace(s, ref pos);
					char next = s[pos++];
					if (next == ']')
						return list;
					if (next != ',')
						throw new FormatException("',' expected at " + (pos - 1));
				}
			}
			if (c == '"')
				return ParseString(s, ref pos);
			// Literals match by prefix: in "nulls" the null is read and the leftover s then fails.
			if (string.CompareOrdinal(s, pos, "true", 0, 4) == 0) { pos += 4; return true; }
			if (string.CompareOrdinal(s, pos, "false", 0, 5) == 0) { pos += 5; return false; }
			if (string.CompareOrdinal(s, pos, "null", 0, 4) == 0) { pos += 4; return null; }

			int start = pos;
			// The number is the longest run of these characters, and its shape is left to the
			// parses below; an empty run is rejected by double.Parse.
			while (pos < s.Length && "+-0123456789.eE".IndexOf(s[pos]) >= 0)
				pos++;
			string num = s.Substring(start, pos - start);
			long l;
			// Integer-looking text that fits in a long stays long: "42" gives 42L, while "1.0",
			// "1e3" and integers too large for a long become doubles.
			if (num.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && long.TryParse(num, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out l))
				return l;
			return double.Parse(num, NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		static string ParseString(string s, ref int pos)
		{
			if (s[pos] != '"')
				throw new FormatException("string expected at " + pos);
			pos++;
			var sb = new StringBuilder();
			while (true)
			{
				// Raw characters, control characters included, are copied unchanged; running off
				// the end before the closing quote throws.
				char c = s[pos++];
				if (c == '"')
					return sb.ToString();
				if (c != '\\')
				{
					sb.Append(c);
					continue;
				}
				char e = s[pos++];
				switch (e)
				{
					case 'b': sb.Append('\b'); break;
					case 'f': sb.Append('\f'); break;
					case 'n': sb.Append('\n'); break;
					case 'r': sb.Append('\r'); break;
					case 't': sb.Append('\t'); break;
					case 'u':
						// Four hex digits give one UTF-16 unit; a surrogate pair arrives as two
						// escapes and is rebuilt by appending both.
						sb.Append((char)int.Parse(s.Substring(pos, 4), NumberStyles.HexNumber));
						pos += 4;
						break;
					default: sb.Append(e); break;
				}
			}
		}

		static void WriteString(StringBuilder sb, string str)
		{
			sb.Append('"');
			foreach (char c in str)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					default:
						if (c < 0x20)
							sb.Append("\\u").Append(((int)c).ToString("x4"));
						else
							sb.Append(c);
						break;
				}
			}
			sb.Append('"');
		}

		static void WriteValue(StringBuilder sb, object value)
		{
			if (value == null || value is Delegate || value is UnityEngine.Object)
			{
				sb.Append("null");
			}
			else if (value is string)
			{
				WriteString(sb, (string)value);
			}
			else if (value is bool)
			{
				sb.Append((bool)value ? "true" : "false");
			}
			else if (value is Enum)
			{
				sb.Append(Convert.ToInt64(value).ToString(CultureInfo.InvariantCulture));
			}
			else if (value is float || value is double || value is decimal)
			{
				double d = Convert.ToDouble(value, CultureInfo.InvariantCulture);
				// JSON has no NaN or infinity, so they become null; "R" keeps enough digits to
				// read the same double back.
				if (double.IsNaN(d) || double.IsInfinity(d))
					sb.Append("null");
				else
					sb.Append(d.ToString("R", CultureInfo.InvariantCulture));
			}
			else if (value.GetType().IsPrimitive)
			{
				sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
			}
			else if (value is byte[])
			{
				// Checked before IEnumerable so that bytes become Base64 text, not a list of
				// numbers; CastValue to byte[] decodes it.
				WriteString(sb, Convert.ToBase64String((byte[])value));
			}
			else if (value is IDictionary)
			{
				sb.Append('{');
				bool first = true;
				foreach (DictionaryEntry entry in (IDictionary)value)
				{
					if (!first) sb.Append(',');
					first = false;
					WriteString(sb, Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
					sb.Append(':');
					WriteValue(sb, entry.Value);
				}
				sb.Append('}');
			}
			else if (value is IEnumerable)
			{
				sb.Append('[');
				bool first = true;
				foreach (object item in (IEnumerable)value)
				{
					if (!first) sb.Append(',');
					first = false;
					WriteValue(sb, item);
				}
				sb.Append(']');
			}
			else
			{
				// Any other object is written as its public instance fields; properties and
				// non-public fields are left out, the same shape GetFields reads back.
				sb.Append('{');
				bool first = true;
				foreach (FieldInfo field in value.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
				{
					if (!first) sb.Append(',');
					first = false;
					WriteString(sb, field.Name);
					sb.Append(':');
					WriteValue(sb, field.GetValue(value));
				}
				sb.Append('}');
			}
		}
		#endregion

		#region fields from decoded JSON
		/// <summary>
		/// Only keys naming a public instance field are used; other keys and constants are skipped,
		/// and fields the data lacks keep their values, so partial updates merge.
		/// </summary>
		public static void GetFields(object obj, object data)
		{
			IDictionary dict = data as IDictionary;
			if (obj == null || dict == null)
				return;
			Type type = obj.GetType();
			foreach (DictionaryEntry entry in dict)
			{
				FieldInfo field = type.GetField(Convert.ToString(entry.Key, CultureInfo.InvariantCulture), BindingFlags.Instance | BindingFlags.Public);
				if (field == null || field.IsLiteral)
					continue;
				try
				{
					object current = field.GetValue(obj);
					// A nested record that already exists is filled in place, keeping fields the
					// nested object omits; strings, arrays and collections are replaced whole.
					if (current != null && entry.Value is IDictionary && IsRecord(field.FieldType) && !(current is IDictionary))
						GetFields(current, entry.Value);
					else
						field.SetValue(obj, CastValue(field.FieldType, entry.Value));
				}
				catch (Exception e)
				{
					Debug.LogWarning(Logger.Write("GetFields", type.Name, field.Name, e.Message));
				}
			}
		}

		/// <summary>
		/// Entries are added or overwritten without clearing dict, and keys are converted, so JSON
		/// key "5" fills entry 5 of a Dictionary&lt;int, V&gt;.
		/// </summary>
		public static void GetDictFields<K, V>(Dictionary<K, V> dict, object data)
		{
			IDictionary src = data as IDictionary;
			if (src == null)
				return;
			foreach (DictionaryEntry entry in src)
				dict[(K)CastValue(typeof(K), entry.Key)] = (V)CastValue(typeof(V), entry.Value);
		}

		public static void GetListFields<T>(List<T> list, object data)
		{
			IList src = data as IList;
			if (src == null)
				return;
			foreach (object item in src)
				list.Add((T)CastValue(typeof(T), item));
		}

		/// <summary>
		/// A record is a class filled field by field: not a string, array or collection.
		/// </summary>
		static bool IsRecord(Type type)
		{
			return type.IsClass && type != typeof(string) && !type.IsArray && !typeof(IEnumerable).IsAssignableFrom(type);
		}

		// A value of the given type made from a decoded JSON value (or from text, as data sheets
		// and paths hand them over).
		public static object CastValue(Type type, object value)
		{
			if (type == typeof(object))
				return value;
			// Null becomes the default: 0 or false for value types, null for references and
			// Nullable types.
			if (value == null)
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (type.IsInstanceOfType(value) && !(value is IDictionary && IsRecord(type)))
				return value;

			Type nullable = Nullable.GetUnderlyingType(type);
			if (nullable != null)
				return CastValue(nullable, value);

			if (type == typeof(string))
			{
				// A table or list given for a text field is stored as its JSON, [1,2] as "[1,2]";
				// other values go through Convert, so true becomes "True".
				if (value is IDictionary || (value is IList && !(value is string)))
					return JsonEncode2(value);
				return Convert.ToString(value, CultureInfo.InvariantCulture);
			}
			if (type.IsEnum)
			{
				if (value is string)
				{
					long n;
					// Numeric text selects the enum value by number; other text is a member name
					// matched without case, and an unknown name throws.
					if (long.TryParse((string)value, NumberStyles.Integer, CultureInfo.InvariantCulture, out n))
						return Enum.ToObject(type, n);
					return Enum.Parse(type, (string)value, true);
				}
				return Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
			}
			if (type == typeof(bool))
			{
				if (value is string)
				{
					string s = ((string)value).Trim();
					long n;
					// Text may be an integer, where "0" is false and any other integer true, or
					// true/false in any case; anything else throws.
					if (long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out n))
						return n != 0;
					return bool.Parse(s);
				}
				return Convert.ToBoolean(value, CultureInfo.InvariantCulture);
			}
			if (type.IsPrimitive || type == typeof(decimal))
			{
				if (value is string)
				{
					string s = ((string)value).Trim();
					// Blank text gives zero.
					if (s.Length == 0)
						return Activator.CreateInstance(type);
					double d = double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
					// Integer types take whole values via long, so "3" and "3.0" give 3; Convert
					// rounds fractions to even, so "2.5" gives 2, and out-of-range text such as
					// "300" for byte throws.
					if (type != typeof(float) && type != typeof(double) && type != typeof(decimal) && d == Math.Floor(d) && Math.Abs(d) < 9e15)
						return Convert.ChangeType((long)d, type, CultureInfo.InvariantCulture);
					return Convert.ChangeType(d, type, CultureInfo.InvariantCulture);
				}
				if (value is bool)
					value = (bool)value ? 1 : 0;
				return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
			}
			// Base64 text, as WriteValue writes byte arrays, becomes bytes again; empty text gives
			// an empty array.
			if (type == typeof(byte[]) && value is string)
				return Base64Decode((string)value);

			if (value is string)
			{
				// A list, table or record given as JSON text.
				object decoded = JsonDecode((string)value);
				return decoded == null ? null : CastValue(type, decoded);
			}

			if (type.IsArray)
			{
				// Array and list targets need an IList value, or the cast throws; elements convert
				// recursively, so [1,2] gives int[] {1, 2}.
				IList src = (IList)value;
				Type elementType = type.GetElementType();
				Array array = Array.CreateInstance(elementType, src.Count);
				for (int i = 0; i < src.Count; i++)
					array.SetValue(CastValue(elementType, src[i]), i);
				return array;
			}
			if (type.IsGenericType && typeof(IList).IsAssignableFrom(type))
			{
				IList src = (IList)value;
				Type elementType = type.GetGenericArguments()[0];
				// Needs a parameterless constructor, as List<int> has; decoded items such as 1L
				// become 1.
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object item in src)
					list.Add(CastValue(elementType, item));
				return list;
			}
			if (type.IsGenericType && typeof(IDictionary).IsAssignableFrom(type))
			{
				IDictionary src = (IDictionary)value;
				Type[] args = type.GetGenericArguments();
				IDictionary dict = (IDictionary)Activator.CreateInstance(type);
				foreach (DictionaryEntry entry in src)
					dict[CastValue(args[0], entry.Key)] = CastValue(args[1], entry.Value);
				return dict;
			}
			if (value is IDictionary && IsRecord(type))
			{
				// true allows a non-public parameterless constructor; GetFields then fills the new
				// record.
				object obj = Activator.CreateInstance(type, true);
				GetFields(obj, value);
				return obj;
			}
			return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}
		#endregion

		#region ForEach
		public static void ForEach(IList list, Action<object> action)
		{
			if (list == null)
				return;
			foreach (object item in list)
				action(item);
		}

		public static void ForEach<T>(IList list, Action<T> action)
		{
			if (list == null)
				return;
			// Each item is cast, not converted: decoded JSON numbers are long, so ForEach<int>
			// over them throws at the first item.
			foreach (object item in list)
				action((T)item);
		}

		public static void ForEach<K, V>(Dictionary<K, V> dict, Action<K, V> action)
		{
			// A copy of the pairs is walked, so the action may add or remove entries without
			// breaking the loop.
			foreach (KeyValuePair<K, V> pair in new List<KeyValuePair<K, V>>(dict))
				action(pair.Key, pair.Value);
		}
		#endregion
	}
}
