/*
 * Finds image files that the data tables reference but the resources lack, and resource images
 * that no table references. SceneInit makes sure a GlobalManager exists and subscribes to the
 * global-initialized event, so the scan runs only after global data has loaded. WillHideScene
 * unsubscribes. OnGlobalInitialized collects paths by reflection through GetStringFieldInfos and
 * AddImagePath. It then checks those paths against ResourceManager in both directions and writes a
 * UTF-8 report.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Reflection;
using System.Text;

public class ResourceCheckLogic : LSSceneLogic
{
    protected override void SceneInit()
    {
        base.SceneInit();
        
        if (GlobalManager.Inst == null)
        {
            new GameObject("GlobalManager", new Type[] { typeof(GlobalManager) });
        }
        
        Global.Inst.evtGlobalInitialized += OnGlobalInitialized;
    }

    public override bool WillHideScene()
    {
        // Unsubscribing here stops the scan from running again after the scene is hidden.
        Global.Inst.evtGlobalInitialized -= OnGlobalInitialized;

        return base.WillHideScene();
    }

    private void OnGlobalInitialized()
    {
        Debug.Log(AL.Logger.Write("onGlobalInitialized"));

        HashSet<string> imageFilePathSet = new HashSet<string>();
        HashSet<string> nonusedImageFilePathSet = new HashSet<string>();
        HashSet<string> notFoundImageFilePathSet = new HashSet<string>();

        FieldInfo[] fieldInfos = typeof(Datatable).GetFields();

        foreach (var fieldInfo in fieldInfos)
        {
            if (fieldInfo.Name == "dtML")
                continue;

            // Only fields named "dt" plus at least one more character are scanned, so a field
            // named just "dt" is skipped.
            if (fieldInfo.Name.Length <= 2 || fieldInfo.Name.Substring(0, 2) != "dt")
                continue;

            var value = fieldInfo.GetValue(Datatable.Inst);

            if (value is IList)
            {
                // The type of the Item indexer gives the element type. For a dictionary this is
                // the value type, which matches passing its Values below.
                Type objectType = (value as IList).GetType().GetProperty("Item").PropertyType;
                FieldInfo[] stringFieldInfos = GetStringFieldInfos(objectType);

                AddImagePath(imageFilePathSet, stringFieldInfos, value as IList);
            }
            else if (value is IDictionary)
            {
                Type objectType = (value as IDictionary).GetType().GetProperty("Item").PropertyType;
                FieldInfo[] stringFieldInfos = GetStringFieldInfos(objectType);

                AddImagePath(imageFilePathSet, stringFieldInfos, (value as IDictionary).Values);
            }
        }

        foreach (var imageFilePath in imageFilePathSet)
        {
            // A null ID means a referenced path has no registered resource.
            if (ResourceManager.Inst.GetID(imageFilePath) == null)
                notFoundImageFilePathSet.Add(imageFilePath);
        }

        foreach (string imageFilePath in ResourceManager.Inst.resfiles.Keys)
        {
            // Only keys under the "raw/img/" prefix that AddImagePath adds are candidates, so
            // other resource folders never count as unused.
            if (imageFilePath.Length > 8 && imageFilePath.Substring(0, 8) == "raw/img/" && !imageFilePathSet.Contains(imageFilePath))
                nonusedImageFilePathSet.Add(imageFilePath);
        }


        StringBuilder resultText = new StringBuilder();

        resultText.Append(">>>>> Not Found Image File Path\n");

        foreach (var imageFilePath in notFoundImageFilePathSet)
        {
            resultText.Append(imageFilePath + "\n");
        }

        resultText.Append("Total : " + notFoundImageFilePathSet.Count + "\n\n");

        resultText.Append(">>>>> Nonuse Image File Path\n");

        foreach (var imageFilePath in nonusedImageFilePathSet)
        {
            resultText.Append(imageFilePath + "\n");
        }

        resultText.Append("Total : " + nonusedImageFilePathSet.Count + "\n");

        AL.Util.WriteFile(Application.dataPath + "/Tool(ResourceCheck)/ResourceCheckResult.txt", System.Text.Encoding.UTF8.GetBytes(resultText.ToString()));
        UIAlertView.ShowAlert("Finish Check", new string[] { "Confirm" });
    }

    private FieldInfo[] GetStringFieldInfos(Type objectType)
    {
        FieldInfo[] fieldInfos = objectType.GetFields();
        // Only public string fields count, so string properties on table rows are never scanned.
        return Array.FindAll(fieldInfos, fieldInfo => fieldInfo.FieldType == typeof(string));
    }

    private void AddImagePath(HashSet<string> imageFilePathSet, FieldInfo[] stringFieldInfos, ICollection objects)
    {
        foreach (var stringFieldInfo in stringFieldInfos)
        {
            foreach (var obj in objects)
            {
                string str = (stringFieldInfo.GetValue(obj) as string);

                // Length over 4 requires at least one character before the extension: "a.png"
                // passes and ".png" does not. The comparison is case-sensitive, so ".PNG" is
                // ignored.
                if (str != null && str.Length > 4)
                {
                    if (str.Substring(str.Length - 4, 4) == ".png" || str.Substring(str.Length - 4, 4) == ".jpg")
                    {
                        // A row value "icon/a.png" becomes "raw/img/icon/a.png", the form used as
                        // a resfiles key.
                        imageFilePathSet.Add("raw/img/" + str);
                    }
                }
            }
        }
    }
}
