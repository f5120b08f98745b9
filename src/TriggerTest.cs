/*
 * Replays pasted story rows one at a time through the scenario player to check text, voice and
 * animation. Start installs this component's name and texture lookups as the data setter's
 * fallbacks. Each Play parses the row at playdataNumber into a story record and writes it and its
 * text into the shared Datatable. It then calls scenarioManager's steps by name in a fixed order.
 * The panel layout works as in AnimationTestPlayer: percent-of-screen rectangles stacked from a
 * cursor that is reset on every OnGUI pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TriggerTest : MonoBehaviour
{
	static TriggerTest _inst;
	public static TriggerTest inst { get { return _inst; } }

	public ScenarioManager scenarioManager;
	public ScenarioDataSetter scenarioDataSetter;

	public int playdataNumber;
	private bool isMinimize = false;

	public List<string> datas = new List<string> { };

	[Serializable]
	public class StringString
	{
		public string key;
		public string value;
	}

	[Serializable]
	public class StringTexture
	{
		public string key;
		public Texture value;
	}
	public List<StringString> servantNames2 = new List<StringString>();
	public List<StringTexture> servantImages2 = new List<StringTexture>();
	public List<StringTexture> backgroundImages2 = new List<StringTexture>();
	public List<StringTexture> conditionImages2 = new List<StringTexture>();

	void Awake()
	{
		_inst = this;
	}

	void Start()
	{
		this.scenarioDataSetter.fallbackSetName = this.FindName;
		this.scenarioDataSetter.fallbackSetTexture = this.SetTexture;
	}

	#region GUI

	Vector2 initPosition = new Vector2(2, 2);
	Vector2 currentPosition = new Vector2(0, 0);
	Vector2 buttonSize = new Vector2(22, 10);
	Vector2 inputFieldSize = new Vector2(22, 4);
	Vector2 guiTerm = new Vector2(2, 2);

	void DrawPanel()
	{
		if (DrawButtonMenu(string.Format("재생하기", playdataNumber)))
		{
			this.Play();
		}
	}


	public void Play()
	{
		if (playdataNumber >= datas.Count)
			return;

		// The post-increment moves to the next row, so each press plays one row. The log later
		// prints playdataNumber - 1, which is the row just played.
		var data = datas[playdataNumber++];
		// Expects at least ten '|'-separated columns. Fewer columns throw an index error, and a
		// non-numeric ID, chapter or text type throws from int.Parse, after playdataNumber has
		// already advanced.
		var splited = data.Split('|');
		var sd = new _Datatable.StoryText();

		sd.ID = int.Parse(splited[0]);
		sd.Chapter = int.Parse(splited[1]);
		sd.Servant = splited[2];
		sd.Background = splited[3];
		sd.Condition = splited[4];
		sd.TextType = int.Parse(splited[5]);
		sd.Voice = splited[6];
        if (Datatable.Inst.dtML == null)
            Datatable.Inst.dtML = new Dictionary<string, string>();
        // The spoken line is not a field of the record. It goes into the language table under
        // "StoryText.Text." plus the ID, for example "StoryText.Text.12345".
        Datatable.Inst.dtML["StoryText.Text." + sd.ID] = splited[7];
		sd.Animation = splited[8];
		sd.Action = splited[9];
		// Overwrites any loaded row with the same ID.
		Datatable.Inst.dtStoryText[sd.ID] = sd;

		// Integer division rounds the ID down to its thousand, for example 12345 / 1000 * 1000 =
		// 12000.
		DeveloperAssistant.SetValue(scenarioManager, "_idStoryText", sd.ID / 1000 * 1000);
		// The three scenario calls run in this order, and each receives the same record.
		DeveloperAssistant.Invoke(scenarioManager, "SetStoryText", sd);
		DeveloperAssistant.Invoke(scenarioManager, "PlayVoice", sd);
		DeveloperAssistant.Invoke(scenarioManager, "PlayStoryText", sd);
		Debug.LogWarning(string.Format("★★★ {0}번째 애니메이션 재생완료 ★★★", playdataNumber - 1));
	}

	public string FindName(string key)
	{
		var sst = this.servantNames2.Find(l => l.key == key);
		if (sst != null)
			return sst.value;

		return string.Empty;
	}

	public Texture FindTexture(string key)
	{
		if (key == null)
			key = string.Empty;

		// Searches servant, then background, then condition images. The first list holding the key
		// wins, so a servant entry hides a background entry with the same key.
		var sst = this.servantImages2.Find(l => l.key == key);
		if (sst != null)
			return sst.value;

		sst = this.backgroundImages2.Find(l => l.key == key);
		if (sst != null)
			return sst.value;

		sst = this.conditionImages2.Find(l => l.key == key);
		if (sst != null)
			return sst.value;

		Debug.LogWarning("Not Found Texture(" + key + ")");
		return null;
	}

	public void SetTexture(string key, UIImageView imageView)
	{
		imageView.image = FindTexture(key);
	}


	void DrawOptionPanel()
	{
		if (DrawButton(new Rect(88, 2, 10, 4), (isMinimize ? "On" : "Off")))
		{
			isMinimize = !isMinimize;
		}
	}

	void OnGUI()
	{
		currentPosition = initPosition;
		var defaultWordWrap = GUI.skin.button.wordWrap;
		GUI.skin.button.wordWrap = true;
		if (!isMinimize)
		{
			DrawPanel();
		}
		DrawOptionPanel();
		GUI.skin.button.wordWrap = defaultWordWrap;
	}

	bool DrawButtonMenu(string title)
	{
		var result = DrawButton(new Rect(currentPosition.x, currentPosition.y, buttonSize.x, buttonSize.y), title);
		currentPosition = currentPosition + new Vector2(0, buttonSize.y + guiTerm.y);
		return result;
	}
	string DrawInputFieldMenu(string text)
	{
		var result = DrawInputField(new Rect(currentPosition.x, currentPosition.y, inputFieldSize.x, inputFieldSize.y), text);
		currentPosition = currentPosition + new Vector2(0, inputFieldSize.y + guiTerm.y);
		return result;
	}

	string DrawInputField(Rect rect, string text)
	{
		var r = new Rect(rect.x * Screen.width * 0.01f, rect.y * Screen.height * 0.01f, rect.width * Screen.width * 0.01f, rect.height * Screen.height * 0.01f);
		return GUI.TextField(r, text);
	}

	bool DrawButton(Rect rect, string title)
	{
		var r = new Rect(rect.x * Screen.width * 0.01f, rect.y * Screen.height * 0.01f, rect.width * Screen.width * 0.01f, rect.height * Screen.height * 0.01f);
		return GUI.Button(r, title);
	}
	#endregion

}
