/*
 * Builds and applies multi-key sorts for lists whose members are named by string. SortString turns
 * a popup sort choice and an ascending/descending state into an ordered key array such as "HP.D",
 * where later keys break ties. SortMagic resolves each string key to a field or property by
 * reflection, or takes comparison delegates directly, and sorts the list in place, moving to the
 * next key only while the current one compares equal. OrderingSortString reuses one static
 * StringBuilder, so calls to it must not overlap.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using STExtensions;

public class SSSortMagician
{
	#region 정렬 관련
	// 서번트 리스트
    // 변수이름들이 정렬에 쓰이는 이름이라서 임의로 바꾸면 안됨
	private const string SERVANTS_INFO_TYPE_ID = "ServantID";
	private const string SERVANTS_INFO_DATE = "cardID";			//획득일시
	private const string SERVANTS_INFO_HP = "HP";
	private const string SERVANTS_INFO_AK = "AK";
	private const string SERVANTS_INFO_RARITY = "Card_Rarity";
	private const string SERVANTS_INFO_LV = "LV";
	private const string SERVANTS_INFO_NAME = "servantName";
	// 앨범 정보
    // 변수이름들이 정렬에 쓰이는 이름이라서 임의로 바꾸면 안됨
	private const string SERVANT_TYPE_ALBUM_NUMBER = "AlbumNum";
	private const string SERVANT_TYPE_ATTRIBUTE = "Attribute";
	private const string SERVANT_TYPE_RARIRY = "Card_Rarity";
	private const string SERVANT_TYPE_NAME = "Name";
	private const string SERVANT_TYPE_ILLUSTRATOR = "Illustrator";
	private const string SERVANT_TYPE_VOICE = "ServantVoice";

	// 클럽 리스트
	private static string FRIEND_LV = "iLV";
	private static string FRIEND_LASTLOGIN = "iLastLogin";
    private static string FRIEND_NAME = "sName";
	private static string CLUB_NAME = "sName";
	private static string CLUB_LV = "iLV";
	private static string CLUB_LASTLOGIN = "iLastLogin";
	private static string CLUB_POINT = "iPoint";

	private const string ORDER_POSTFIX_DESCENDING = ".D";
	private const string ORDER_POSTFIX_ASCENDING = ".A";

	private static StringBuilder stringBuilder = new StringBuilder();

	private class SortData
	{
		public bool descendingOrder;
		public MemberInfo memberInfo;

		public SortData()
		{
		}

		/// <summary>
		/// Members that are neither property nor field, such as methods, give null, and CompareTo
		/// returns 0 for a null first value, so such a key never changes the order.
		/// </summary>
		public object GetValue( object obj )
		{
			if( memberInfo is PropertyInfo )
			{
				return (memberInfo as PropertyInfo).GetValue( obj, null );
			}
			else if( memberInfo is FieldInfo )
			{
				return (memberInfo as FieldInfo).GetValue( obj );
			}
			return null;
		}
	}

	/// <summary>
	/// The int is cast to PopupSorter, and every key gets the suffix from sortState. For example
	/// SERVANT_HP with Des gives ["HP.D", "cardID.D"], so equal HP falls back to cardID in the same
	/// direction. An unmatched value returns an empty array, which SortMagic treats as nothing to
	/// sort.
	/// </summary>
	public static string[] SortString( int sortType, FilterRightCheckButton.CheckBoxState sortState )
	{
		switch( (PopupSorter)(sortType) )
		{
			case PopupSorter.SERVANT_DATE:
				return OrderingSortString( sortState, SERVANTS_INFO_DATE );
			case PopupSorter.SERVANT_HP:
				return OrderingSortString( sortState, SERVANTS_INFO_HP, SERVANTS_INFO_DATE );
			case PopupSorter.SERVANT_AK:
				return OrderingSortString( sortState, SERVANTS_INFO_AK, SERVANTS_INFO_DATE );
			case PopupSorter.SERVANT_SERVANTRARITY:
				return OrderingSortString( sortState, SERVANTS_INFO_RARITY, SERVANTS_INFO_TYPE_ID, SERVANTS_INFO_DATE );
			case PopupSorter.SERVANT_LV:
				return OrderingSortString( sortState, SERVANTS_INFO_LV, SERVANTS_INFO_DATE );
			case PopupSorter.SERVANT_NAME:
				return OrderingSortString( sortState, SERVANTS_INFO_NAME, SERVANTS_INFO_DATE );
			case PopupSorter.ALBUM_NUMBER:
				return OrderingSortString( sortState, SERVANT_TYPE_ALBUM_NUMBER );
			case PopupSorter.ALBUM_ATTRIBUTE:
				return OrderingSortString( sortState, SERVANT_TYPE_ATTRIBUTE, SERVANT_TYPE_ALBUM_NUMBER );
			case PopupSorter.ALBUM_RARITY:
				return OrderingSortString( sortState, SERVANT_TYPE_RARIRY, SERVANT_TYPE_ALBUM_NUMBER );
			case PopupSorter.ALBUM_SERVANT_NAME:
				return OrderingSortString( sortState, SERVANT_TYPE_NAME );
			case PopupSorter.ALBUM_ILLUSTRATOR:
				return OrderingSortString( sortState, SERVANT_TYPE_ILLUSTRATOR, SERVANT_TYPE_ALBUM_NUMBER );
			case PopupSorter.ALBUM_SERVANT_VOICE:
				return OrderingSortString( sortState, SERVANT_TYPE_VOICE, SERVANT_TYPE_ALBUM_NUMBER );
			case PopupSorter.FRIEND_LV:
				return OrderingSortString( sortState, FRIEND_LV, FRIEND_NAME );
			case PopupSorter.FRIEND_LASTLOGIN:
				return OrderingSortString( sortState, FRIEND_LASTLOGIN, FRIEND_NAME );
			case PopupSorter.FRIEND_NAME:
				return OrderingSortString( sortState, FRIEND_NAME, FRIEND_LV );
			case PopupSorter.CLUB_NAME:
				return OrderingSortString( sortState, CLUB_NAME );
			case PopupSorter.CLUB_LV:
				return OrderingSortString( sortState, CLUB_LV );
			case PopupSorter.CLUB_LASTLOGIN:
				return OrderingSortString( sortState, CLUB_LASTLOGIN );
			case PopupSorter.CLUB_CLUBPOINT:
				return OrderingSortString( sortState, CLUB_POINT );
		}
		return new string[]{};
	}

	public delegate int Comparer<TypeName>( TypeName value1, TypeName value2 );

	/// <summary>
	/// Each key is a Comparer&lt;TypeName&gt; or a string "Member.A"/"Member.D". Null keys and keys
	/// of any other type are skipped, and a null list or empty key array leaves the list untouched.
	/// A string naming a missing member throws while keys are parsed, before the list is touched.
	/// </summary>
	public static void SortMagic<TypeName>( ref List<TypeName> list, params object[] sortParmas )
	{
		if( list == null || sortParmas == null || sortParmas.Length <= 0 )
		{
			return;
		}

		System.Type dataType = typeof(TypeName);
		List<object> sortDatas = new List<object>();

		// Caches each value read by reflection, per member and keyed by the element itself, so a
		// member is read at most once per distinct element during the sort; elements that are
		// equal by their own Equals/GetHashCode share one cached value.
		Dictionary<MemberInfo, Dictionary<TypeName, object>> tmpValue = new Dictionary<MemberInfo, Dictionary<TypeName, object>>();
		for( int i = 0; i < sortParmas.Length; ++i )
		{
			if( sortParmas[i] == null )
			{
				continue;
			}
			else if( sortParmas[i] is Comparer<TypeName> )
			{
				sortDatas.Add( sortParmas[i] );
			}
			else if( sortParmas[i] is string )
			{
				SortData sortData = MakeSortDataByString( dataType, (string)sortParmas[i] );
				sortDatas.Add( sortData );

				tmpValue[sortData.memberInfo] = new Dictionary<TypeName, object>();
			}
		}

		int result = 0;
		object dataObject1;
		object dataObject2;
		// List.Sort is not stable, so elements that tie on every key may end up in any relative
		// order.
		list.Sort( (data1, data2) => {
			for( int i = 0; i < sortDatas.Count; ++i )
			{
				if( sortDatas[i] is Comparer<TypeName> )
				{
					result = (sortDatas[i] as Comparer<TypeName>)(data1, data2);
				}
				else if( sortDatas[i] is SortData )
				{
					SortData sortData = sortDatas[i] as SortData;
					if( tmpValue[sortData.memberInfo].ContainsKey( data1 ) )
					{
						dataObject1 = tmpValue[sortData.memberInfo][data1];
					}
					else
					{
						dataObject1 = sortData.GetValue( data1 );
						tmpValue[sortData.memberInfo][data1] = dataObject1;
					}
					if( tmpValue[sortData.memberInfo].ContainsKey( data2 ) )
					{
						dataObject2 = tmpValue[sortData.memberInfo][data2];
					}
					else
					{
						dataObject2 = sortData.GetValue( data2 );
						tmpValue[sortData.memberInfo][data2] = dataObject2;
					}
					result = CompareTo( dataObject1, dataObject2 );
					if( sortData.descendingOrder )
					{
						result = -result;
					}
				}

				if( result != 0 )
				{
					return result;
				}
			}
			return 0;
		} );
	}

	/// <summary>
	/// The text before the first dot names the member; a suffix of A or D in any letter case sets
	/// the order, and no suffix or any other suffix means ascending. GetMember(...)[0] throws when
	/// the type has no public member of that name.
	/// </summary>
	private static SortData MakeSortDataByString( System.Type dataType, string sortName )
	{
		SortData sortData = new SortData();

		string[] sp = sortName.Split( '.' );
		if( sp.Length < 2 )
		{
			sortData.descendingOrder = false;
		}
		else
		{
			switch( sp[1].ToUpper() )
			{
				case "A":
					sortData.descendingOrder = false;
					break;
				case "D":
					sortData.descendingOrder = true;
					break;
			}
		}

		sortData.memberInfo = dataType.GetMember( sp[0] )[0];

		return sortData;
	}

	/// <summary>
	/// int, long, float and double use CompareTo(object), which throws if obj2 is boxed as a
	/// different type. Any other type, including enums and bool, returns 0, so the next key
	/// decides.
	/// </summary>
	private static int CompareTo( object obj1, object obj2 )
	{
		if( obj1 is int )
		{
			return ((int)obj1).CompareTo( obj2 );
		}
		else if( obj1 is long )
		{
			return ((long)obj1).CompareTo( obj2 );
		}
		else if( obj1 is float )
		{
			return ((float)obj1).CompareTo( obj2 );
		}
		else if( obj1 is double )
		{
			return ((double)obj1).CompareTo( obj2 );
		}
		else if( obj1 is string )
		{
			// Blank or whitespace-only strings sort before any text; under a .D key the later
			// negation moves them last.
			if( ((string)obj1).Trim().IsEmpty() && ((string)obj2).Trim().IsEmpty() )
			{
				return 0;
			}
			else if( ((string)obj1).Trim().IsEmpty() )
			{
				return -1;
			}
			else if( ((string)obj2).Trim().IsEmpty() )
			{
				return 1;
			}
			// The sign is flipped here, so under an .A key "b" sorts before "a", and a .D key
			// flips it back to "a" before "b".
			return -((string)obj1).CompareTo( obj2 );
		}

		return 0;
	}

	/// <summary>
	/// A key that already ends in ".A" or ".D" keeps its own direction; other keys get ".A" for Asc
	/// or ".D" for Des. Any other state adds nothing, which MakeSortDataByString reads as
	/// ascending.
	/// </summary>
	private static string[] OrderingSortString( FilterRightCheckButton.CheckBoxState sortState, params string[] sortStrings )
	{
		if( sortStrings.Length <= 0 )
		{
			return new string[]{};
		}


		string[] orderingStrings = new string[sortStrings.Length];
		for( int i = 0; i < sortStrings.Length; ++i )
		{
			stringBuilder.Clear();
			stringBuilder.Append( sortStrings[i] );
			if( sortStrings[i].EndsWith( ORDER_POSTFIX_ASCENDING ) || sortStrings[i].EndsWith( ORDER_POSTFIX_DESCENDING ) )
			{}
			else
			{
				if( sortState == FilterRightCheckButton.CheckBoxState.Asc )
				{
					stringBuilder.Append( ORDER_POSTFIX_ASCENDING );
				}
				else if( sortState == FilterRightCheckButton.CheckBoxState.Des )
				{
					stringBuilder.Append( ORDER_POSTFIX_DESCENDING );
				}
			}
			orderingStrings[i] = stringBuilder.ToString();
		}
		return orderingStrings;
	}
	#endregion
}
