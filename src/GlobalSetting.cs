/*
 * Holds project settings as two named lists, game names and app versions, loaded lazily from a
 * resource asset. Each entry pairs an alias with a text. The list helpers take a list and an index
 * and return a bool, so callers can tell when an edit was refused. Init and RemoveData together
 * keep every list non-empty.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// 全局设置
/// </summary>
public class GlobalSetting : ScriptableObject {

    private static GlobalSetting _inst = null;
    /// <summary>
    /// 全局设置单例
    /// </summary>
    public static GlobalSetting inst
    {
        get 
        { 
            // If the asset is missing, Resources.Load yields null, so every later access tries
            // loading again.
            if (_inst == null)
            {
                Load();
            }
            return _inst; 
        }
    }

    /// <summary>
    /// 加载配置
    /// </summary>
    private static void Load()
    {
        _inst = Resources.Load<GlobalSetting>("config/GlobalSetting");
    }

    [Serializable]
    public class TextData
    {
        public string alias = string.Empty;
        public string text = string.Empty;

        public TextData(string _alias, string _text)
        {
            alias = _alias;
            text = _text;
        }

        public void Clear()
        {
            alias = string.Empty;
            text = string.Empty;
        }


        public TextData Clone()
        {
            return new TextData(alias, text);
        }
    }

    [Serializable]
    public class Data
    {
        public bool isFoldOut = false;
        [HideInInspector]
        public TextData tmpTextData = new TextData(string.Empty, string.Empty);
        public List<TextData> dataList = new List<TextData>();

        public string[] names
        {
            get
            {
                string[] ns = new string[dataList.Count];
                for (int i = 0; i < ns.Length; i++)
                {
                    ns[i] = dataList[i].alias;
                }
                return ns;
            }
        }

        public int GetIndex(string name)
        {
            // Matches on text, not alias, and returns -1 when nothing matches.
            return dataList.FindIndex((TextData data) =>
            {
                return data.text == name;
            });
        }
    }

    public Data gameName = new Data();
    public Data appVersion = new Data();

    public void Init()
    {
        if (gameName.dataList.Count == 0)
        {
            gameName.dataList.Add(new TextData("default", string.Empty));
        }

        if (appVersion.dataList.Count == 0)
        {
            appVersion.dataList.Add(new TextData("default", string.Empty));
        }
    }

    public bool AddNewData(List<TextData> dataList, TextData textData)
    {
        // Null entries and aliases already present are refused. The clone keeps the stored entry
        // independent of the one passed in, such as tmpTextData.
        if (textData != null && dataList.FindIndex((TextData data) =>
            {
                return data.alias == textData.alias;
            }) < 0)
        {
            dataList.Add(textData.Clone());
            return true;
        }
        return false;
    }

    public bool RemoveData(IList dataList, int index)
    {
        // A list is never reduced below one entry.
        if (index >= 0 && dataList.Count > 1 && dataList.Count > index)
        {
            dataList.RemoveAt(index);
            return true;
        }
        return false;
    }

    public bool ForwardData(IList dataList, int index)
    {
        // Moves the item one place toward the end: for [a, b, c] and index 0 the list becomes [b,
        // a, c]. The last item cannot move.
        if (index < 0 || ((dataList.Count - 1) <= index))
        {
            return false;
        }
        object obj = dataList[index];
        dataList.RemoveAt(index);
        dataList.Insert(index + 1, obj);
        return true;
    }

    public bool BackwardData(IList dataList, int index)
    {
        // Mirror of ForwardData: index 1 in [a, b, c] gives [b, a, c], and index 0 cannot move.
        if (index <= 0 || dataList.Count <= index)
        {
            return false;
        }
        object obj = dataList[index];
        dataList.RemoveAt(index);
        dataList.Insert(index - 1, obj);
        return true;
    }

}
