/*
 * Loads every data table named by a nested type of _Datatable from JSON files, one after another
 * through a chain of callbacks, then rebuilds derived data and reports the result to the caller.
 * Load first loads the default and then the requested language strings through SetLanguage, and
 * only then starts the table chain, which SortDT orders so that the fast-load tables run first.
 * ToJSON turns each file's rows into hashtables, and a matching Load method receives them by
 * reflection. UpdateDT patches loaded values in place at run time and keeps the originals in
 * updateDatas so that a reset can restore them. PostProcessUpdateDT reruns the derived-data
 * builders once after a batch of updates.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;


public class Datatable : __Datatable {
	static Datatable _inst = new Datatable();
	public static Datatable Inst { get { return _inst; } }

	/// <summary>
	/// Set to true only after every table has loaded and OnLoaded has run. UpdateDT refuses to
	/// patch anything while it is false.
	/// </summary>
	bool _isLoaded;
	public bool isLoaded { get { return _isLoaded; } }

	/// <summary>
	/// Records that at least one UpdateDT call succeeded since the last rebuild, so
	/// PostProcessUpdateDT knows whether OnLoaded must run again.
	/// </summary>
	bool _isUpdatedDT = false;

	/// <summary>
	/// Holds the language suffix of the loaded ML file, or empty while a language load is pending
	/// or after one failed. CheckDTML compares it against the "ml.&lt;lang&gt;" sheet name.
	/// </summary>
	public string currentLanguage;

	/// <summary>
	/// Progress callback that receives the 1-based count of tables started and the total. It starts
	/// as an empty delegate, so callers can subscribe with += without a null case.
	/// </summary>
	public Action<int, int> evtDatableLoad = delegate (int index, int max) { };

	/// <summary>
	/// Tables that must load before all others. SortDT moves them to the end of the sorted array
	/// because the callback chain in Load runs the array back to front.
	/// </summary>
	static string[] FastLoadData = new string[] {
		typeof(_Datatable.GameSetting).Name,
		typeof(_Datatable.UIText).Name,
	};

	/// <summary>
	/// Returns null both for a missing key and for a key whose value is null.
	/// </summary>
	public object GetDict(IDictionary dict, object key) { return dict.Contains(key) ? dict[key] : null; }

	/// <summary>
	/// Pairs each column name with the value at the same position. Columns whose name was nulled by
	/// ToJSON are skipped, so values needs at least names.Length entries.
	/// </summary>
	public IDictionary ToObject(string[] names, IList values) {
		Hashtable obj = new Hashtable();
		for (int i=0; i<names.Length; i++) {
			if (names[i] == null)
				continue;
			obj[names[i]] = values[i];
		}
		return obj;
	}

	/// <summary>
	/// Expects a table object with "names", "types" and "datas", plus an optional "keyIndex" column
	/// number.
	/// </summary>
	public object ToJSON(IDictionary dt) {
		object keyIndex = GetDict(dt, "keyIndex");
		IList names = (IList)dt["names"];
		IList types = (IList)dt["types"];
		string[] fieldNames = new string[names.Count];

		for (int i = 0; i < names.Count; i++) {
			// Columns with no type or the type "mtext" are left out of every row. Dots in other
			// names become underscores, so "stat.hp" becomes the key "stat_hp".
			if (string.IsNullOrEmpty((string)types[i]) || types[i].Equals("mtext"))
				fieldNames[i] = null;
			else
				fieldNames[i] = Regex.Replace((string)names[i], "\\.", "_");
		}

		// Without keyIndex the result is a list of rows in file order. With keyIndex it is a
		// hashtable keyed by that column, so a later row with the same key replaces an earlier
		// one.
		if (keyIndex == null) {
			List<object> result = new List<object>();
			foreach (IList data in (IList)dt["datas"])
				result.Add(ToObject(fieldNames, data));
			return result;
		} else {
			Hashtable obj = new Hashtable();
			foreach (IList data in (IList)dt["datas"])
				obj[data[(int)(long)keyIndex]] = ToObject(fieldNames, data);
			return obj;
		}
	}

	public void LoadDT(string name, Action<bool> cb = null) { LoadDT(name, name, cb); }

	/// <summary>
	/// The name picks the Load&lt;name&gt; method that receives the parsed rows, and filename picks
	/// dt/&lt;filename&gt;.json. The callback gets true on failure and false on success.
	/// </summary>
	public void LoadDT(string name, string filename, Action<bool> cb = null) {
        Debug.Log(AL.Logger.Write("Loading", name));
        ResourceManager.Inst.AsyncLoadJsonFile("dt/" + filename + ".json", delegate (object _json) {
            if (_json == null) {
                Debug.LogError(AL.Logger.Write("Failed LoadDT", filename));
                if (cb != null)
                    cb(true);
                return;
            }
            Debug.Log(AL.Logger.Write("Loaded", name));
            IDictionary dt = (IDictionary)_json;
			object value = ToJSON(dt);
			Type type = GetType();
			// GetType returns the runtime type, so Load<name> can be declared anywhere in the
			// class hierarchy. If no public method has that name, method is null and the Invoke
			// below throws.
			MethodInfo method = type.GetMethod("Load" + name);
			method.Invoke(this, new object[] { value });

			if (cb != null)
				cb(false);
        });
    }

	/// <summary>
	/// Every call resets the loaded state and discards all saved update originals, because the
	/// tables are about to be replaced.
	/// </summary>
	public void Load(string defaultLanguage, string language, Action<bool> cb) {
        _isLoaded = false;
        _isUpdatedDT = false;
        updateDatas.Clear();
        // Final step of the chain. The derived data is built and isLoaded set only on success, but
        // cb is always told the outcome.
        Action<bool> loaded = delegate (bool failure) {
            Debug.Log(AL.Logger.Write("LoadDone"));
            if (!failure) {
				OnLoaded();
				_isLoaded = true;
            }
            if (cb != null)
                cb(failure);
        };
        Type[] ts = typeof(_Datatable).GetNestedTypes();
        Array.Sort(ts, SortDT);
        int index = 0;
        // Wraps the next step so that a table is loaded only if the previous step succeeded. The
        // first failure skips straight to loaded(true).
        Func<string, Action<bool>, Action<bool>> tmp_custon_delegate = delegate (string str, Action<bool> loadcb) {
            return delegate (bool failure) {
                if (failure) {
                    loaded(failure);
                    return;
                }
                if (evtDatableLoad != null)
                    evtDatableLoad(++index, ts.Length);
                LoadDT(str, loadcb);
            };
        };
        Action<bool> load = delegate (bool failure) { loaded(failure); };
        // Each pass wraps the chain so far, so the last type in ts runs first. With ts sorted as
        // [A, B, ..., UIText, GameSetting], the order is GameSetting, UIText, then the remaining
        // tables in descending name order.
        foreach (Type type in ts)
            load = tmp_custon_delegate(type.Name, load);
        // Clearing the language forces SetLanguage to reload the default file even if it matches
        // the current one.
        currentLanguage = string.Empty;
        // Whether the default language succeeds is ignored. The requested language then loads only
        // if it differs from whatever is now current, and its result starts the table chain.
        SetLanguage(defaultLanguage, delegate (bool failure) { SetLanguage(language, load); });
    }

    /// <summary>
    /// Rebuilds derived data from the raw tables in this fixed order, once after a full load and
    /// again from PostProcessUpdateDT. Each builder is passed separately to AL.Util.CheckException.
    /// </summary>
    public void OnLoaded() {
		AL.Util.CheckException(delegate () { MakeGameSettingEx(); });
		AL.Util.CheckException(delegate () { MakeClubSettingEx(); });
		AL.Util.CheckException(delegate () { MakeMateSettingEx(); });
		AL.Util.CheckException(delegate () { MakePvPSettingEx(); });
		AL.Util.CheckException(delegate () { MakeLessonContentsByType(); });
		AL.Util.CheckException(delegate () { MakeServantLevelInformation(); });
		AL.Util.CheckException(delegate () { MakeServant(); });
		AL.Util.CheckException(delegate () { MakeBossStat(); });
		AL.Util.CheckException(delegate () { MakeRecipeItemIDList(); });
		AL.Util.CheckException(delegate () { MakeCollectMissionEvent(); });
        AL.Util.CheckException(delegate () { MakeClubRankInformation(); });
        AL.Util.CheckException(delegate () { MakeVoice(); });
        AL.Util.CheckException(delegate () { MakeStoryServantListAndVoiceIndexList(); });
    }

    /// <summary>
    /// Non-fast tables sort by name. Fast tables sort after them, with a higher FastLoadData index
    /// coming first, which places GameSetting last so that the chain runs it first.
    /// </summary>
    int SortDT(Type type1, Type type2) {
        int fastIndex1 = Array.IndexOf(FastLoadData, type1.Name);
        int fastIndex2 = Array.IndexOf(FastLoadData, type2.Name);
        if (fastIndex1 >= 0 && fastIndex2 >= 0)
            return fastIndex2.CompareTo(fastIndex1);
        if (fastIndex1 >= 0)
            return 1;
        if (fastIndex2 >= 0)
            return -1;
        return type1.Name.CompareTo(type2.Name);
    }

    /// <summary>
    /// Maps a "sheet.field.index" key to the value that field held before its first update, so
    /// repeated updates still reset to the loaded value.
    /// </summary>
    Dictionary<string, object> updateDatas = new Dictionary<string, object>();

    /// <summary>
    /// Overwrites one loaded value, or scales a numeric field across a whole table, or undoes
    /// either when isReset is true. The sheet is an ML sheet "ml.&lt;lang&gt;" or a table whose
    /// field is named "dt" + sheet.
    /// </summary>
    public void UpdateDT(string sheet, string type, string index, object value, bool isReset) {
        type = Regex.Replace(type, "\\.", "_");
        string key = sheet + "." + type + "." + index;
        // A reset of a single entry that was never updated has nothing to restore. A whole-table
        // reset with an empty index is not stopped here.
        if (!_isLoaded || (isReset && index.Length > 0 && !updateDatas.ContainsKey(key)))
            return;
        if (sheet.StartsWith("ml.")) {
            if (!CheckDTML(sheet, type, index)) {
                Debug.Log(AL.Logger.Write("Datatable.CheckDTML Failed. : " + key));
                return;
            }
            if (isReset) {
                dtML[index] = (string)updateDatas[key];
                updateDatas.Remove(key);
            } else {
                // Only the first update stores the original, so later updates do not overwrite the
                // value a reset returns to.
                if (!updateDatas.ContainsKey(key))
                    updateDatas.Add(key, dtML[index]);
                dtML[index] = (string)value;
            }
        } else {
            FieldInfo dtFieldInfo = null;
            FieldInfo memberFieldInfo = null;
            object indexObject = null;
            object classObject = null;
            if (!CheckDTField(sheet, type, index, ref dtFieldInfo, ref indexObject, ref classObject, out memberFieldInfo)) {
                Debug.LogError(AL.Logger.Write("Datatable.CheckDTField Failed. : ", key));
                return;
            }
            // A non-empty index targets one row. CastValue converts the incoming value to the
            // member's field type.
            if (index.Length > 0) {
                if (isReset) {
                    memberFieldInfo.SetValue(classObject, AL.Util.CastValue(memberFieldInfo.FieldType, updateDatas[key]));
                    updateDatas.Remove(key);
                } else {
                    if (!updateDatas.ContainsKey(key))
                        updateDatas.Add(key, memberFieldInfo.GetValue(classObject));
                    memberFieldInfo.SetValue(classObject, AL.Util.CastValue(memberFieldInfo.FieldType, value));
                }
            } else {
                // An empty index applies value as a multiplier to this member in every row of the
                // table.
                Type dictFieldType = dtFieldInfo.FieldType;
                if (dictFieldType.IsGenericType) {
                    if (dictFieldType.GetGenericTypeDefinition() == typeof(Dictionary<,>)) {
                        IDictionary dict = (IDictionary)dtFieldInfo.GetValue(this);
                        if (isReset) {
                            foreach (DictionaryEntry entry in dict) {
                                // key already ends with "." here, so key2 has the same form as the
                                // key a single-row update builds for the same index text, and both
                                // share one saved original.
                                string key2 = key + entry.Key.ToString();
                                if (!updateDatas.ContainsKey(key2)) {
                                    Debug.LogError(AL.Logger.Write("Datatable.UpdateDT is Failed. : ", key2));
                                } else {
                                    memberFieldInfo.SetValue(entry.Value, updateDatas[key2]);
                                    updateDatas.Remove(key2);
                                }
                            }
                        } else {
                            Type type2 = memberFieldInfo.FieldType;
                            // Scaling always starts from the saved original, so updates do not
                            // compound. With an original of 100, a multiplier of 1.5 gives 150,
                            // and a later 2 gives 200, not 300.
                            double multi = double.Parse(value.ToString());
                            foreach (DictionaryEntry entry in dict) {
                                string key2 = key + entry.Key.ToString();
                                if (!updateDatas.ContainsKey(key2))
                                    updateDatas.Add(key2, memberFieldInfo.GetValue(entry.Value));
                                object updateValue = updateDatas[key2];
                                if (type2 == typeof(int)) {
                                    // An int result is truncated toward zero, so 3 × 1.5 becomes
                                    // 4.
                                    int v = (int)(multi * (int)updateValue);
                                    memberFieldInfo.SetValue(entry.Value, v);
                                } else if (type2 == typeof(double)) {
                                    double v = multi * (double)updateValue;
                                    memberFieldInfo.SetValue(entry.Value, v);
                                } else {
                                    Debug.LogError(AL.Logger.Write("Datatable.UpdateDT is Failed. : ", key, type2));
                                    return;
                                }
                            }
                        }
                    } else if (dictFieldType.GetGenericTypeDefinition() == typeof(List<>)) {
                        IList list = (IList)dtFieldInfo.GetValue(this);
                        if (isReset) {
                            for (int i = 0; i < list.Count; i++) {
                                // List rows are keyed by position, so this reset only finds the
                                // originals saved by a scaling pass or by single-row updates at
                                // the same positions.
                                string key2 = key + i.ToString();
                                if (!updateDatas.ContainsKey(key2)) {
                                    Debug.LogError(AL.Logger.Write("Datatable.UpdateDT is Failed. : ", key2));
                                } else {
                                    memberFieldInfo.SetValue(list[i], updateDatas[key2]);
                                    updateDatas.Remove(key2);
                                }
                            }
                        } else {
                            Type type2 = memberFieldInfo.FieldType;
                            double multi = double.Parse(value.ToString());
                            for (int i = 0; i < list.Count; i++) {
                                string key2 = key + i.ToString();
                                if (!updateDatas.ContainsKey(key2))
                                    updateDatas.Add(key2, memberFieldInfo.GetValue(list[i]));
                                object updateValue = updateDatas[key2];
                                if (type2 == typeof(int)) {
                                    int v = (int)(multi * (int)updateValue);
                                    memberFieldInfo.SetValue(list[i], v);
                                } else if (type2 == typeof(double)) {
                                    double v = multi * (double)updateValue;
                                    memberFieldInfo.SetValue(list[i], v);
                                } else {
                                    Debug.LogError(AL.Logger.Write("Datatable.UpdateDT is Failed. : ", key, type2));
                                    return;
                                }
                            }
                        }
                    } else {
                        Debug.LogError(AL.Logger.Write("Datatable.UpdateDT is Failed. : ", key, dictFieldType.GetGenericTypeDefinition()));
                        return;
                    }
                }
            }
        }
        Debug.Log(AL.Logger.Write("Datatable.UpdateDT Succeed. : ", key));
        _isUpdatedDT = true;
    }

    /// <summary>
    /// Call this after a batch of UpdateDT calls to rebuild derived data once, rather than after
    /// every single change.
    /// </summary>
    public void PostProcessUpdateDT() {
        if (!_isUpdatedDT)
            return;
        _isUpdatedDT = false;
        OnLoaded();
    }

    /// <summary>
    /// Accepts only the sheet of the loaded language: "ml.en" matches only when currentLanguage is
    /// "en". Only its "Text" field can change, and only for an index already present in dtML.
    /// </summary>
    bool CheckDTML(string sheet, string type, string index) {
        if (sheet.Length < 4 || currentLanguage != sheet.Substring(3))
            return false;
        if (type != "Text")
            return false;
        if (!dtML.ContainsKey(index))
            return false;
        return true;
    }

    /// <summary>
    /// Finds the table field dt&lt;sheet&gt; and the member to change. With an empty index the
    /// member is looked up on the row type. Otherwise the member is looked up on the row that index
    /// selects, which is returned in classObject.
    /// </summary>
    bool CheckDTField(string sheet, string type, string index, ref FieldInfo dtFieldInfo, ref object indexObject, ref object classObject, out FieldInfo memberFieldInfo) {
        memberFieldInfo = null;
        dtFieldInfo = GetType().GetField("dt" + sheet);
        if (dtFieldInfo == null)
            return false;
        Type dictFieldType = dtFieldInfo.FieldType;
        if (dictFieldType.IsGenericType) {
            Type[] argumentTypes = dictFieldType.GetGenericArguments();
            if (dictFieldType.GetGenericTypeDefinition() == typeof(Dictionary<,>)) {
                if (argumentTypes.Length < 2)
                    return false;
                if (index.Length == 0) {
                    memberFieldInfo = argumentTypes[1].GetField(type);
                    return memberFieldInfo != null;
                } else {
                    IDictionary dict = (IDictionary)dtFieldInfo.GetValue(this);
                    // The index text is converted to the dictionary's key type before the lookup,
                    // so "5" can match an int key.
                    indexObject = AL.Util.CastValue(argumentTypes[0], index);
                    if (!dict.Contains(indexObject))
                        return false;
                    classObject = dict[indexObject];
                    memberFieldInfo = classObject.GetType().GetField(type);
                    return memberFieldInfo != null;
                }
            } else if (dictFieldType.GetGenericTypeDefinition() == typeof(List<>)) {
                if (argumentTypes.Length < 1)
                    return false;
                if (index.Length == 0) {
                    memberFieldInfo = argumentTypes[0].GetField(type);
                    return memberFieldInfo != null;
                } else {
                    IList list = (IList)dtFieldInfo.GetValue(this);
                    // int.Parse throws on text that is not a number, so only numeric indexes reach
                    // the bounds check.
                    int i = int.Parse(index);
                    if (i < 0 || i >= list.Count)
                        return false;
                    indexObject = i;
                    classObject = list[i];
                    memberFieldInfo = classObject.GetType().GetField(type);
                    return memberFieldInfo != null;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Loads dt/ml.&lt;lang&gt;.json through the LoadML method and converts it with ConvertML.
    /// Asking for the current language calls back at once with success.
    /// </summary>
    public void SetLanguage(string lang, Action<bool> cb = null) {
        if (currentLanguage != lang) {
            // Emptied before the load, so a failed load leaves no language set and a later call
            // with the same language tries again.
            currentLanguage = string.Empty;
            LoadDT("ML", "ml." + lang, delegate (bool failure) {
                if (!failure) {
                    currentLanguage = lang;
                    ConvertML();
                }
                if (cb != null)
                    cb(failure);
            });
        } else {
            if (cb != null)
                cb(false);
        }
    }
}
