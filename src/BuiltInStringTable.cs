/*
 * Holds one string dictionary per language code, read from a bundled JSON text resource. Load
 * fills Table, Init picks the active language, and GetString then resolves keys for that language,
 * falling back to the key itself. The add, update and remove helpers edit a key across all nine
 * codes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AL;

[ExecuteInEditMode]
public class BuiltInStringTable : NormalSingleton<BuiltInStringTable>
{
	private string Language = null;

	public bool isLoaded { get { return m_isLoaded; } }

	public static string[] LocalizingStrings()
	{
		// Fixed list of nine codes; the key-editing methods and Load's empty fallback iterate this
		// list.
		return new string[]{ "ko", "en", "ja", "zhs", "zht", "th", "es", "de", "fr" };
	}

	private string GetSystemLanguage()
	{
		switch(Application.systemLanguage)
		{
			case SystemLanguage.Korean:		return "ko";
			case SystemLanguage.Japanese:	return "ja";
			case SystemLanguage.English:	return "en";
			case SystemLanguage.ChineseSimplified: return "zhs";
			case SystemLanguage.Spanish:	return "es";
			case SystemLanguage.Thai:		return "th";
			case SystemLanguage.German:		return "de";
			case SystemLanguage.French:		return "fr";
			case SystemLanguage.ChineseTraditional: return "zht";
			// Plain Chinese maps to the simplified code, and unlisted languages get en.
			case SystemLanguage.Chinese:	return "zhs";
			default: return "en";
		}
	}

	public Dictionary<string, string> GetContryStringTBL(string contry)
	{
		CheckContry(contry);
		return Table[contry];
	}

	/// <summary>
	/// Adding an empty dictionary here keeps later indexing by this code from throwing.
	/// </summary>
	private void CheckContry(string contry)
	{
		if (!Table.ContainsKey(contry))
			Table.Add(contry, new Dictionary<string, string>());
	}

	public bool ContainsStringKey(string stringKey)
	{
		foreach (var subTable in Table.Values)
			if (subTable.ContainsKey(stringKey))
				return true;
		return false;
	}

	public void UpdateStringKey(string contry, string stringKey, string Desc)
	{
		CheckContry(contry);
		// Only existing keys change; an unknown key is ignored.
		if (Table[contry].ContainsKey(stringKey))
			Table[contry][stringKey] = Desc;
	}

	public void AddStringKey(string stringKey)
	{
		var languages = LocalizingStrings();
		foreach (var lang in languages)
		{
			CheckContry(lang);
			if (!Table[lang].ContainsKey(stringKey))
				Table[lang].Add(stringKey, string.Empty);
		}
	}

	public void RemoveStringKey(string stringKey)
	{
		var languages = LocalizingStrings();
		foreach (var lang in languages)
			if (Table.ContainsKey(lang) && Table[lang].ContainsKey(stringKey))
				Table[lang].Remove(stringKey);
	}

	public string GetString(string key)
	{
		var findString = key;
		// Needs Init and Load first: a null Language, or one with no table, makes this indexer
		// throw.
		if (!Table[Language].ContainsKey(key))
			return findString;

		var lclzd = Table[Language][key];
		// Absent or empty text returns the key itself, so an empty en entry for title yields
		// title.
		if (!string.IsNullOrEmpty(lclzd))
			findString = lclzd;
		return findString;
	}

	public void Init(string _Lang = null)
	{
		if (string.IsNullOrEmpty(_Lang))
			Language = LSUIHandler.Inst.language.GetLanguageType();
		else 
			Language = _Lang;
	}

	[SerializeField]
	public Dictionary<string, Dictionary<string, string>> Table = new Dictionary<string, Dictionary<string, string>>();
	private const string FileNameWithoutExt = "BuiltInStringTable";

	private bool m_isLoaded = false;
	public void Load()
	{
		Table.Clear();
		var asset = Resources.Load<TextAsset>(FileNameWithoutExt);
		if (asset)
		{	
			var jsonText = Util.Utf8Decode(asset.bytes);
			var json = (IDictionary)Util.JsonDecode(jsonText);
			Util.GetDictFields(Table, json["Table"]);
		}
		else
		{
			// With no resource, empty tables for all nine codes are made instead.
			Table = new Dictionary<string, Dictionary<string, string>>();
			var languages = LocalizingStrings();
			foreach (var lang in languages)
				CheckContry(lang);
		}

		m_isLoaded = true;
	}

}
