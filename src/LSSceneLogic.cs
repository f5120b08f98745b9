/*
 * Keeps a list screen's state in a string-keyed dictionary that is taken from, and later handed
 * back to, the inherited scene data, so scroll offset, filter value, search text, button
 * selections and arbitrary values survive leaving and returning. SetSceneInit fills the dictionary
 * before the base init runs, and WillDestroyScene writes it back after the base teardown. Each
 * value has a Save, an IsContains check and a SetUsed that overwrites the caller's variable only
 * when something was stored, so the caller's default stands otherwise. A read of a missing key
 * logs an error and returns 0, empty or false.
 */
using System.Collections.Generic;
using UnityEngine;

public class LSSceneLogic : SceneLogic
{
	private const string TableViewPositionYKey = "__TableViewPositionY__";

	private const string FilterStateKey = "__FilterState__";

	private const string NameSerchStateKey = "__NameSerch__";

	private Dictionary<string, object> _dictionarySceneData;

	public override void SetSceneInit(GameObject guideObject)
	{
		// A null scene data casts to null, so a first visit starts with an empty dictionary; a
		// non-null value of another type makes this cast throw.
		_dictionarySceneData = (Dictionary<string, object>)_sceneData;
		if (_dictionarySceneData == null)
		{
			_dictionarySceneData = new Dictionary<string, object>();
		}
		base.SetSceneInit(guideObject);
	}

	public override void WillDestroyScene()
	{
		base.WillDestroyScene();
		_sceneData = _dictionarySceneData;
	}

	protected void SetUsedTableViewPositon(UITableView tableView)
	{
		if (!(tableView == null) && IsContainsTableViewPositionY())
		{
			// The table is reloaded before the offset is set so the offset applies to the current
			// rows; only Y is restored and the current X is kept.
			tableView.Reload(false, true);
			tableView.SetContentOffset(new Vector2(tableView.GetContentOffset().x, GetTableViewPositionY()), false);
		}
	}

	protected void SaveTableViewPosition(UITableView tableView)
	{
		if (!(tableView == null))
		{
			// Stored as a boxed float, and GetTableViewPositionY unboxes it with a float cast, so
			// this key must only ever hold a float.
			_dictionarySceneData["__TableViewPositionY__"] = tableView.GetContentOffset().y;
		}
	}

	protected bool IsContainsTableViewPositionY()
	{
		return _dictionarySceneData != null && _dictionarySceneData.ContainsKey("__TableViewPositionY__");
	}

	private float GetTableViewPositionY()
	{
		if (IsContainsTableViewPositionY())
		{
			return (float)_dictionarySceneData["__TableViewPositionY__"];
		}
		PrintNotFoundData("__TableViewPositionY__");
		return 0f;
	}

	protected void SetUsedFilterState(ref int filterState)
	{
		if (IsContainsFilterState())
		{
			// The caller passes its default in by ref: with no saved key a filter of 0 stays 0,
			// and with 3 saved it becomes 3.
			filterState = GetFilterState();
		}
	}

	protected void SetUsedNameSerchState(ref string nameSerch)
	{
		if (IsContainsNameSerchState())
		{
			nameSerch = GetNameSerchState();
		}
	}

	protected void SaveFilterState(int filterState)
	{
		_dictionarySceneData["__FilterState__"] = filterState;
	}

	protected void SaveNameSerchSate(string nameSerchSate)
	{
		_dictionarySceneData["__NameSerch__"] = nameSerchSate;
	}

	protected bool IsContainsNameSerchState()
	{
		return _dictionarySceneData != null && _dictionarySceneData.ContainsKey("__NameSerch__");
	}

	private string GetNameSerchState()
	{
		if (IsContainsNameSerchState())
		{
			return (string)_dictionarySceneData["__NameSerch__"];
		}
		PrintNotFoundData("__NameSerch__");
		return string.Empty;
	}

	protected bool IsContainsFilterState()
	{
		return _dictionarySceneData != null && _dictionarySceneData.ContainsKey("__FilterState__");
	}

	private int GetFilterState()
	{
		if (_dictionarySceneData.ContainsKey("__FilterState__"))
		{
			// Unboxing needs the exact type, so storing a long under this key through SaveData
			// would make this cast throw.
			return (int)_dictionarySceneData["__FilterState__"];
		}
		PrintNotFoundData(FilterStateKey);
		return 0;
	}

	protected void SetUsedOneShotFilterData(ref UIButton button)
	{
		if (IsContainsOneShotFilterData(button))
		{
			button.isSelected = GetOneShotFilterData(button);
		}
	}

	protected void SaveOneShotFilterData(UIButton button)
	{
		// Keyed by the button's object name, so buttons sharing a name share one entry, and a name
		// equal to a reserved key would overwrite that key.
		_dictionarySceneData[button.name] = button.isSelected;
	}

	protected bool IsContainsOneShotFilterData(UIButton button)
	{
		return _dictionarySceneData != null && _dictionarySceneData.ContainsKey(button.name);
	}

	protected bool GetOneShotFilterData(UIButton button)
	{
		if (IsContainsOneShotFilterData(button))
		{
			return (bool)_dictionarySceneData[button.name];
		}
		PrintNotFoundData(button.name);
		return false;
	}

	protected void SetUsedSaveData(string key, ref object value)
	{
		if (IsContainsSaveData(key))
		{
			// The value comes back untyped and the caller must cast it to the type it saved.
			value = _dictionarySceneData[key];
		}
	}

	protected void SaveData(string key, object value)
	{
		_dictionarySceneData[key] = value;
	}

	protected bool IsContainsSaveData(string key)
	{
		return _dictionarySceneData != null && _dictionarySceneData.ContainsKey(key);
	}

	private void PrintNotFoundData(string key)
	{
		Debug.LogError("Not Found " + key + " Data");
	}
}
