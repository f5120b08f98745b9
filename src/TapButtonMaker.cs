/*
 * Editor tool, run from the context menu, that builds a row of tap buttons. It adds a
 * TapButtonControl to this object and creates one button per text entry. The first button comes
 * from the start prefab, the last from the end prefab and the rest from the middle prefab. The
 * total width is shared equally, and the buttons are laid side by side. Each run adds another
 * control and another set of buttons.
 */
using System.Collections.Generic;
using UnityEngine;

public class TapButtonMaker : MonoBehaviour
{
    [SerializeField]
    private List<UIText> tapButtonText;
    [SerializeField]
    private GameObject tapStartButtonPrefab;
    [SerializeField]
    private GameObject tapButtonPrefab;
    [SerializeField]
    private GameObject tapEndButtonPrefab;
    [SerializeField]
    private string makeButtonName = "_TapButton";
    [SerializeField]
    private float tapButtonsWidth = 540.0f;
    [SerializeField]
    private float tapButtonsHeight = 10.0f;

	[ContextMenu("Make")]
	public void Make()
	{
		MakeTapButton();
	}

    private void MakeTapButton()
    {
        TapButtonControl tapButtonControl = this.gameObject.AddComponent<TapButtonControl>() as TapButtonControl;

        List<UIButton> tapButtonList = new List<UIButton>();
        for (int i = 0; i < tapButtonText.Count; i++)
        {
            UIButton uiButton;
			// The first-index check comes before the last-index check, so a single entry gets the
			// start prefab.
			if(i == 0)
			{
				uiButton = Instantiate(tapStartButtonPrefab).GetComponent<UIButton>();
			}
			else if(i == tapButtonText.Count - 1)
			{
				uiButton = Instantiate(tapEndButtonPrefab).GetComponent<UIButton>();
			}
			else
			{
				uiButton = Instantiate(tapButtonPrefab).GetComponent<UIButton>();
			}            
            UIControlAction uiControlAction = uiButton.gameObject.GetComponent<UIControlAction>();
            uiControlAction.target = this.gameObject;

            if (uiButton != null)
            {
                // Buttons are named by index, for example "0_TapButton", and marker stores the
                // same index.
                uiButton.gameObject.name = i + makeButtonName;
                uiButton.transform.parent = tapButtonControl.transform;
                uiButton.width = tapButtonsWidth / tapButtonText.Count;
                uiButton.height = tapButtonsHeight;
                uiButton.marker = i;
                // With the default width of 540 and three entries, each button is 180 wide and
                // sits at x 0, 180 and 360.
                uiButton.transform.localPosition = new Vector3(i * uiButton.width, tapButtonsHeight, -1.0f);
                tapButtonList.Add(uiButton);
                UILocalizationSetter localizator = uiButton.gameObject.AddComponent<UILocalizationSetter>();
                if (localizator == null) { return; }
                localizator.text = tapButtonText[i];
            }
            // The same list object is assigned each time, so the control ends up seeing every
            // button that was added.
            tapButtonControl.tapButtons = tapButtonList;
        }
    }
}
