/*
 * Loads data tables from JSON files under the project's asset folder when the scene starts. It
 * loads the resource table first, then the language table for languageCode, then one file per
 * nested type of _Datatable, and finally calls Datatable.Inst.OnLoaded. FilePath is set here
 * before any LoadText call uses it.
 */
using System;
using UnityEngine;
using System.Collections;

#pragma warning disable 618

public class SSLocalDTManager : MonoBehaviour
{
    private static string FilePath;
    private static string DTPath = "/123_Art/999_Datatable/";
    [SerializeField] private string languageCode = "ko";

    void Start ()
    {
        FilePath = Application.dataPath + DTPath;
        this.LoadResourceDatatable();
        this.LoadLanguageDatatable();
        this.LoadAllDatatable();
	}

    private void LoadResourceDatatable()
    {
        var data = this.LoadText("Res");

        try
        {
            // Each row is a list read at positions 0, 1 and 2. Position 1 maps to position 0 in
            // resfiles, and position 0 maps to the parsed position 2 in ressizes. One bad row
            // stops the rest of the table.
            var dic = AL.Util.JsonDecode(data) as IList;
            foreach (IList kv in dic)
            {
                ResourceManager.Inst.resfiles[kv[1]] = kv[0];
                ResourceManager.Inst.ressizes[kv[0].ToString()] = long.Parse(kv[2].ToString());
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Load Failed Resource Table\n" + e);
        }
    }

    private void LoadLanguageDatatable()
    {
        var data = this.LoadText("ml." + this.languageCode);
        this.LoadDatatable("ML", data);
    }

    private void LoadAllDatatable()
    {
        var types = (typeof(_Datatable).GetNestedTypes());
        foreach (var type in types)
        {
            var data = this.LoadText(type.Name);
            this.LoadDatatable(type.Name, data);
        }
        Datatable.Inst.OnLoaded();
    }

    private void LoadDatatable(string dataName, string datatable)
    {
        try
        {
            var dic = AL.Util.JsonDecode(datatable) as IDictionary;
            // The loader is found by name, so table StoryText calls LoadStoryText. A missing
            // method or bad JSON throws and is logged, and the other tables still load.
            typeof(_Datatable).GetMethod("Load" + dataName).Invoke(Datatable.Inst, new object[]{Datatable.Inst.ToJSON(dic)});
            Debug.Log("Loaded " + dataName);
        }
        catch (Exception e)
        {
            Debug.LogError("Load Failed " + dataName + "\n" + e);
        }
    }

    private string LoadText(string fileName)
    {
        var path = FilePath + fileName + ".json";

        return (AL.Util.ReadText(path));
    }

}
