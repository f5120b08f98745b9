/*
 * Shows a chosen subset of a fixed list of menu buttons, stacked vertically inside this object's
 * view, and hides the rest. Buttons are picked by name or by index into _menuButtonList; names go
 * through FindIndex, so an unknown name becomes -1 and is skipped. Every path ends in
 * SetButtonPosition, which hides all buttons, stores the given list as the shown list and lays it
 * out from the top, centre or bottom. Layout depends on the view size that Start captures.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class MenuButtonManager : MonoBehaviour {
	[SerializeField]
	private float _menuButtonTerm = 0.0f;

	[SerializeField]
	private List<GameObject> _menuButtonList = new List<GameObject>();

	[SerializeField]
	private MenuButtonAlignment _menuButtonAlignment = MenuButtonAlignment.Center;

	private List<GameObject> _shownMenuButtonList = new List<GameObject>();

	private Rect managerRect;

	/// <summary>
	/// Every button is assumed to be this tall, in the same units as the view's height.
	/// </summary>
	private static float heightOfMenuButton = 110.0f;

	public enum MenuButtonAlignment
	{
		Top,
		Center,
		Botton
	}

	// Use this for initialization
	void Start ()
	{
		// The size is read once, so later changes to the view's size do not reach the layout.
		managerRect = new Rect(transform.localPosition.x, transform.localPosition.y, GetComponent<UIView> ().width, GetComponent<UIView> ().height);
		for (var i = 0; i < _menuButtonList.Count; i++) {
			_menuButtonList [i].gameObject.SetActive (false);
		}
	}

	public void SetMenuButtons(params string[] names)
	{
		var indexList = new int[names.Length];
		for(int i = 0; i < indexList.Length; i++) {
			// FindIndex returns the first button with a matching name, or -1 when none matches;
			// the int overload then drops that entry.
			indexList [i] = _menuButtonList.FindIndex (buttonObject => buttonObject.name == names [i]);
		}

		SetMenuButtons (indexList);
	}
	public void SetMenuButtons(params int[] indexes)
	{
		var buttonList = new List<GameObject>();
		for(int i = 0; i < indexes.Length; i++) {
			// Out-of-range indexes are ignored rather than thrown on.
			if (indexes[i] < 0 || _menuButtonList.Count <= indexes[i]) {
				continue;
			}

			// Repeated indexes are dropped, so each button appears once, in order of its first
			// mention.
			if (buttonList.Contains(_menuButtonList [indexes [i]])) {
				continue;
			}

			buttonList.Add(_menuButtonList [indexes [i]]);
		}

		SetButtonPosition(buttonList);
	}
	
	public void AddMenuButton(string name)
	{
		var index = _menuButtonList.FindIndex (buttonObject => buttonObject.name == name);
		AddMenuButton (index);
	}

	public void AddMenuButton(int index)
	{
		if (index < 0 || _menuButtonList.Count <= index) {
			return;
		}

		if (_shownMenuButtonList.Contains(_menuButtonList [index])) {
			return;	// this Button already showned!
		}

		// The copy gets the new button appended at the end, then replaces the stored shown list.
		var buttonList = new List<GameObject>(_shownMenuButtonList);

		buttonList.Add (_menuButtonList [index]);

		SetButtonPosition(buttonList);
	}
	
	public void RemoveMenuButton(string name)
	{
		var index = _menuButtonList.FindIndex (buttonObject => buttonObject.name == name);
		RemoveMenuButton (index);
	}
	
	public void RemoveMenuButton(int index)
	{
		if (index < 0 || _menuButtonList.Count <= index) {
			return;
		}

		if (!_shownMenuButtonList.Contains(_menuButtonList [index])) {
			return;	// This Button not exist!
		}

		// The remaining buttons keep their existing order and close up the gap.
		_shownMenuButtonList.Remove (_menuButtonList [index]);
		SetButtonPosition (_shownMenuButtonList);

		var buttonList = new List<GameObject>(_shownMenuButtonList);

		buttonList.Remove (_menuButtonList [index]);
		
		SetButtonPosition(buttonList);
	}

	private void SetButtonPosition (List<GameObject> buttons)
	{
		// All buttons start hidden; only those that fit are shown again below.
		for (int i = 0; i < _menuButtonList.Count; i++) {
			_menuButtonList [i].gameObject.SetActive (false);
		}
	
		// The list passed in is stored as it is, not copied.
		_shownMenuButtonList = buttons;
		if (_shownMenuButtonList.Count <= 0) {
			return;
		}

		// This is the running top offset; Top leaves it at 0. With height 600, three buttons and a
		// term of 10, the stack takes 3*110+2*10=350, so Botton starts at -250 and Center at -125.
		var yPosition = 0.0f;
		switch (_menuButtonAlignment) {
			case MenuButtonAlignment.Botton:
				yPosition -= managerRect.height - (_shownMenuButtonList.Count * heightOfMenuButton + (_shownMenuButtonList.Count - 1) * _menuButtonTerm);
				break;
			case MenuButtonAlignment.Center:
				yPosition -= managerRect.height - (_shownMenuButtonList.Count * heightOfMenuButton + (_shownMenuButtonList.Count - 1) * _menuButtonTerm);
				yPosition *= 0.5f;
				break;
		}

		for (int i = 0; i < _shownMenuButtonList.Count; i++) {
			// Each button sits one button height below the running offset, so Top with a term of
			// 10 puts buttons at -110, -230 and -350.
			yPosition -= heightOfMenuButton;

			// With a view height of 300 the third button (-350) overflows, so it and every button
			// after it stay hidden.
			if(managerRect.height < -yPosition) {
				break;
			}

			_shownMenuButtonList [i].transform.localPosition = new Vector3 (0, yPosition, _shownMenuButtonList [i].transform.localPosition.z);
			_shownMenuButtonList [i].gameObject.SetActive (true);
			yPosition -= _menuButtonTerm;
		}
	}
}
