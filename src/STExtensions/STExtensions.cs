/*
 * Small helpers: one-axis Transform setters, a null-tolerant string check, builders for lists and
 * dictionaries from argument lists, and list and array index helpers.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

namespace STExtensions
{
	public static class TransformExtenstions
	{
		/// <summary>
		/// Vector3 is a struct, so a new vector is assigned, copying the other two components from
		/// the current local value.
		/// </summary>
		public static void SetLocalPositionX( this Transform transform, float x )
		{
			transform.localPosition = new Vector3( x, transform.localPosition.y, transform.localPosition.z );
		}
		public static void SetLocalPositionY( this Transform transform, float y )
		{
			transform.localPosition = new Vector3( transform.localPosition.x, y, transform.localPosition.z );
		}
		public static void SetLocalPositionZ( this Transform transform, float z )
		{
			transform.localPosition = new Vector3( transform.localPosition.x, transform.localPosition.y, z );
		}

		public static void SetLocalScaleX( this Transform transform, float x )
		{
			transform.localScale = new Vector3( x, transform.localScale.y, transform.localScale.z );
		}
		public static void SetLocalScaleY( this Transform transform, float y )
		{
			transform.localScale = new Vector3( transform.localScale.x, y, transform.localScale.z );
		}
		public static void SetLocalScaleZ( this Transform transform, float z )
		{
			transform.localScale = new Vector3( transform.localScale.x, transform.localScale.y, z );
		}
	}

	public static class StringExtensions
	{
		public static bool IsEmpty( this string str )
		{
			return string.IsNullOrEmpty( str );
		}
	}

	public static class StringBuilderExtensions
	{
		/// <summary>
		/// Removes the full length and returns the same builder; a null builder returns null. Where
		/// StringBuilder has its own Clear, builder.Clear() binds to that instance method instead.
		/// </summary>
		public static StringBuilder Clear( this StringBuilder stringBuilder )
		{
			if( stringBuilder == null )
			{
				return null;
			}
			return stringBuilder.Remove( 0, stringBuilder.Length );
		}
	}

	public static class DictionaryExtensions
	{
		/// <summary>
		/// obj alternates key and value, e.g. Create&lt;string, int&gt;("a", 1, "b", 2). A repeated
		/// key keeps its last value. An odd count or a failed cast throws inside the loop; the
		/// error is logged and the pairs added so far are returned.
		/// </summary>
		public static Dictionary<KeyTypeName, ValueTypeName> Create<KeyTypeName, ValueTypeName>( params object[] obj )
		{
			Dictionary<KeyTypeName, ValueTypeName> tempDictionary = new Dictionary<KeyTypeName, ValueTypeName>();
			try
			{
				for( int i = 0; i < obj.Length; i += 2 )
				{
					tempDictionary[(KeyTypeName)(obj[i + 0])] = (ValueTypeName)(obj[i + 1]);
				}
			}
			catch( System.Exception ex )
			{
				Debug.LogError( ex );
			}
			return tempDictionary;
		}
	}

	public static class ListExtensions
	{
		public static List<TypeName> Create<TypeName>( params TypeName[] obj )
		{
			List<TypeName> tempList = new List<TypeName>();
			try
			{
				for( int i = 0; i < obj.Length; ++i )
				{
					tempList.Add( obj[i] );
				}
			}
			catch( System.Exception ex )
			{
				Debug.LogError( ex );
			}
			return tempList;
		}

		public static bool ContainsIndex<TypeName>( this List<TypeName> list, int index )
		{
			if( list == null )
			{
				return false;
			}
			return (0 <= index && index < list.Count);
		}

		// start 로 지정한 인덱스부터 list 의 끝까지 전부 지운다
		public static void RemoveToEnd<TypeName>( this List<TypeName> list, int start )
		{
			if( list == null )
			{
				return;
			}

			// start must index an existing element, so an empty list always throws, and so does
			// start equal to Count; with 5 items and start 2, three are removed.
			if( start < 0 || list.Count <= start )
			{
				throw new System.Exception( "Wrong Index" );
			}
			list.RemoveRange( start, list.Count - start );
		}
	}

	public static class ArrayExtensions
	{
		public static bool ContainsIndex( this System.Array array, int index )
		{
			return (0 <= index && index < array.Length);
		}

		/// <summary>
		/// Uses Equals, so boxed values match by value; a null last element matches only null, and
		/// an empty array never matches.
		/// </summary>
		public static bool IsLastObject( this System.Array array, object obj )
		{
			if( array.Length <= 0 )
			{
				return false;
			}
			if( array.GetValue( array.Length - 1 ) == null && obj == null )
			{
				return true;
			}
			if( array.GetValue( array.Length - 1 ) == null )
			{
				return false;
			}
			if( obj == null )
			{
				return false;
			}
			return array.GetValue( array.Length - 1 ).Equals( obj );
		}
	}
}
