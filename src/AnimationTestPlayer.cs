/*
 * Draws an on-screen IMGUI test panel with a play button and a minimize toggle, and looks up names
 * and textures by key from lists filled in the inspector. Rows pasted from the clipboard fill
 * datas. Play checks playdataNumber against that list and then calls PlayAnimation, which
 * subclasses override along with DrawPanel. The static inst points at whichever instance ran Awake
 * last. Panel rectangles are given in percent of the screen and stacked downward from a cursor
 * that OnGUI resets on every pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AnimationTestPlayer : MonoBehaviour
{
	static AnimationTestPlayer _inst;
	public static AnimationTestPlayer inst { get { return _inst; } }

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
	public List<StringString> stringStringList = new List<StringString>();
	public List<StringTexture> stringTextureList = new List<StringTexture>();

	[ContextMenu("Paste Datas")]
	public void PasteDatas()
	{
		var copyString = GUIUtility.systemCopyBuffer;
		// Rows are split on a tab followed by the platform newline, and the tabs left inside a row
		// become '|'. For example, clipboard "1\tA\t" + NewLine + "2\tB" yields "1|A" and "2|B".
		// An empty clipboard leaves one empty entry.
		var spliteds = copyString.Split(new string[] { "\t" + Environment.NewLine }, StringSplitOptions.None);

		this.datas.Clear();
		for (int i = 0; i < spliteds.Length; i++)
			this.datas.Add(spliteds[i].Replace('\t', '|'));
	}

	protected virtual void Awake()
	{
		_inst = this;
	}

	protected virtual void Start()
	{
	}

	#region GUI

	Vector2 initPosition = new Vector2(2, 2);
	Vector2 currentPosition = new Vector2(0, 0);
	Vector2 buttonSize = new Vector2(22, 10);
	Vector2 inputFieldSize = new Vector2(22, 4);
	Vector2 guiTerm = new Vector2(2, 2);

	protected virtual void DrawPanel()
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

		this.PlayAnimation();
		Debug.LogWarning(string.Format("★★★ {0}번째 애니메이션 재생완료 ★★★", playdataNumber - 1));
	}

	protected virtual void PlayAnimation()
	{
	}


	public string FindName(string key)
	{
		var sst = this.stringStringList.Find(l => l.key == key);
		if (sst != null)
			return sst.value;

		return string.Empty;
	}

	public Texture FindTexture(string key)
	{
		// A null key is looked up as the empty string. A miss is logged and returns null, so
		// SetTexture then clears the image.
		if (key == null)
			key = string.Empty;

		var sst = this.stringTextureList.Find(l => l.key == key);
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
		// OnGUI runs several times per frame, once per GUI event, so the cursor must restart here
		// or the buttons would drift down the screen.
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

	protected bool DrawButtonMenu(string title)
	{
		var result = DrawButton(new Rect(currentPosition.x, currentPosition.y, buttonSize.x, buttonSize.y), title);
		// Each menu item moves the cursor down by its height plus the gap, so a button steps 10 +
		// 2 = 12 percent of screen height.
		currentPosition = currentPosition + new Vector2(0, buttonSize.y + guiTerm.y);
		return result;
	}
	protected string DrawInputFieldMenu(string text)
	{
		var result = DrawInputField(new Rect(currentPosition.x, currentPosition.y, inputFieldSize.x, inputFieldSize.y), text);
		currentPosition = currentPosition + new Vector2(0, inputFieldSize.y + guiTerm.y);
		return result;
	}

	protected string DrawInputField(Rect rect, string text)
	{
		// Converts percent to pixels, so on a 1920x1080 screen the 22x10 button is about 422x108
		// pixels.
		var r = new Rect(rect.x * Screen.width * 0.01f, rect.y * Screen.height * 0.01f, rect.width * Screen.width * 0.01f, rect.height * Screen.height * 0.01f);
		return GUI.TextField(r, text);
	}

	protected bool DrawButton(Rect rect, string title)
	{
		var r = new Rect(rect.x * Screen.width * 0.01f, rect.y * Screen.height * 0.01f, rect.width * Screen.width * 0.01f, rect.height * Screen.height * 0.01f);
		return GUI.Button(r, title);
	}
	#endregion

}
