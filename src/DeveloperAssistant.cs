/*
 * Debug overlay drawn with IMGUI, plus reflection helpers. Each OnGUI call resets the layout
 * cursor and turns on button word wrap. It then draws a column of action buttons unless the panel
 * is minimized, draws the minimize toggle, and restores the skin setting. All button rectangles
 * are given in percent of the screen and converted to pixels by DrawButton. The static Invoke and
 * SetValue helpers reach instance members by name, whether public or not.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Reflection;
using System.Linq;
using AL;

public class DeveloperAssistant : MonoBehaviour
{
	/// <summary>
	/// Top of the button column in screen percent; OnGUI resets currentPosition to this value each
	/// call, and DrawButtonMenu moves it down.
	/// </summary>
	Vector2 initPosition = new Vector2(2, 2);
	Vector2 currentPosition = new Vector2(0, 0);

	/// <summary>
	/// Size and gap in screen percent: each menu button is 22% wide and 10% tall, and rows are
	/// spaced 12% apart.
	/// </summary>
	Vector2 buttonSize = new Vector2(22f, 10f);
	Vector2 buttonTerm = new Vector2(2f, 2f);

    /// <summary>
    /// While true, only the toggle is drawn, and its label reads "On".
    /// </summary>
    bool isMinimize = false;

    /// <summary>
    /// Calls the first method, in GetMethods order, whose name matches and whose parameter count
    /// equals the argument count; if none matches, nothing happens.
    /// </summary>
    public static void Invoke(object obj, string methodName, params object[] parameters)
    {
        MethodInfo[] methodInfoList = obj.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

        MethodInfo methodInfo;
        for (int i = 0; i < methodInfoList.Length; i++)
        {
            if (methodInfoList[i].Name == methodName)
            {
				// Only the count is checked, so arguments of the wrong types surface as an
				// exception from MethodInfo.Invoke.
				if(methodInfoList[i].GetParameters().Length != parameters.Length)
				{
					continue;
				}

                methodInfo = methodInfoList[i];
                methodInfo.Invoke(obj, parameters);

                break;
            }
        }
    }

    /// <summary>
    /// Sets the first instance field with the given name; an unknown name is silently ignored, and
    /// the value must be assignable to the field's type.
    /// </summary>
    public static void SetValue(object obj, string valueName, object value)
    {
        FieldInfo[] fieldInfoList = obj.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

        FieldInfo fieldInfo;
        for (int i = 0; i < fieldInfoList.Length; i++)
        {
            if (fieldInfoList[i].Name == valueName)
            {
                fieldInfo = fieldInfoList[i];
                fieldInfo.SetValue(obj, value);

                break;
            }
        }
    }

    void DrawPanel()
    {
        if (DrawButtonMenu("Disconnect"))
        {
            LSHandler.Inst.Logout();
        }

        if (DrawButtonMenu("OpenServantBook"))
        {
            // Overwrites every entry of the user's servant book with 255.
            for (int i = 0; i < LSHandler.Inst.user.servantBook.Length; i++)
            {
                LSHandler.Inst.user.servantBook[i] = 255;
            }
        }

        if (DrawButtonMenu("ReleaseResource"))
        {
            SceneManager.Inst.ReleaseResource();
        }

        if (DrawButtonMenu("Export Resource Table"))
        {

            // The JSON for the resource ID is re-encoded, turned into UTF-8 and written to
            // Res.json under the persistent data path once it loads.
            PersistentStore.Inst.LoadJsonFromID(LSHandler.Inst.resourceID, (obj) =>
            {
                Util.WriteFile(Application.persistentDataPath + "/Res.json", Util.Utf8Encode(Util.JsonEncode2(obj)), false);
            });
        }

    }

    /// <summary>
    /// Returns the first component of the type found breadth-first under UIMainCamera, or null if
    /// there is none or the camera object is missing.
    /// </summary>
    TypeName FindComponent<TypeName>() where TypeName : Component
    {
        List<GameObject> objList = GetAllObjectInUICameraChild();
        for (int i = 0; i < objList.Count; i++)
        {
            TypeName component = objList[i].GetComponent<TypeName>();
            if (component != null)
            {
                return component;
            }
        }
        return null;
    }

    List<GameObject> GetAllObjectInUICameraChild()
    {
        GameObject cameraObj = GameObject.Find("UIMainCamera");

        if (cameraObj == null)
        {
            Debug.LogError("Not Found UIMainCamera Object");
            return new List<GameObject>();
        }

        List<GameObject> objList = new List<GameObject>();
        objList.Add(cameraObj);

        // The list grows while it is walked: each object's children are appended and visited
        // later, covering the whole hierarchy breadth-first without recursion.
        for (int i = 0; i < objList.Count; i++)
        {
            for (int j = 0; j < objList[i].transform.childCount; j++)
            {
                objList.Add(objList[i].transform.GetChild(j).gameObject);
            }
        }

        return objList;
    }

    /// <summary>
    /// Null category or type become empty strings; values stay unset when the array is null.
    /// </summary>
    LSHandler.Reward MakeReward(string category, string type, params string[] values)
    {
        LSHandler.Reward reward = new LSHandler.Reward();
        reward.category = (category == null) ? string.Empty : category;
        reward.type = (type == null) ? string.Empty : type;

        if (values != null)
        {
            reward.values = values.ToList();
        }

        return reward;
    }

    void DrawOptionPanel()
    {
        // At (88, 2) in screen percent, the toggle sits near the top-right corner, clear of the
        // menu column.
        if (DrawButton(new Rect(88, 2, 10, 4), isMinimize ? "On" : "Off"))
        {
            isMinimize = !isMinimize;
        }
    }

    void OnGUI()
    {
        currentPosition = initPosition;

        // The skin is shared, so the wrap setting is saved here and put back after drawing,
        // leaving other IMGUI code unaffected.
        bool temp = GUI.skin.button.wordWrap;
        GUI.skin.button.wordWrap = true;

        if (!isMinimize)
        {
            DrawPanel();
        }

        DrawOptionPanel();

        GUI.skin.button.wordWrap = temp;

    }

    static System.Action<object> ban;

    bool DrawButtonMenu(string title)
    {

            bool ret = DrawButton(new Rect(currentPosition.x, currentPosition.y, buttonSize.x, buttonSize.y), title);
            // Moves down by height plus gap, so buttons land at y = 2, 14, 26 and 38 percent.
            currentPosition += new Vector2(0, (buttonSize.y + buttonTerm.y));
            return ret;

    }

    bool DrawButton(Rect rect, string title)
    {
        // Converts percent to pixels: on a 1920x1080 screen, x 2 becomes 38.4 px, width 22 becomes
        // 422.4 px and height 10 becomes 108 px.
        Rect modify = new Rect(rect.x * Screen.width * 0.01f,
            rect.y * Screen.height * 0.01f,
            rect.width * Screen.width * 0.01f,
            rect.height * Screen.height * 0.01f);
        return GUI.Button(modify, title);
    }


}
