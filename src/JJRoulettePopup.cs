/*
 * Shows the roulette popup. It loads the background texture, fills the reward list and thumbnails
 * from the data table, and hands the list to the board with a close callback. It then animates in
 * and fills the rewards again once the animation finishes. When the board closes, this popup hides
 * first and then runs the caller's delegate.
 */
using System;
using System.Collections.Generic;
using static _Datatable;
using UnityEngine;
using UnityEngine.UI;

public class JJRoulettePopup : MonoBehaviour
{
	#region inspector
	[SerializeField]
    private UIImageView backgroundImageView;

	[SerializeField]
    private RouletteBoard rouletteBoard;

	[SerializeField]
	private List<RewardThumbnail> rewardThumbnailList = new List<RewardThumbnail>();
	
	#endregion
	
	private List<JJRouletteReward> rewardList = new List<JJRouletteReward>();

	private Action _hideDelegate = null;


	// Start is called before the first frame update
	void Start()
    {
        
    }

    public void ShowPopup(Action rouletteBoardHideDelegate)
    {
		_hideDelegate = rouletteBoardHideDelegate;

		SetBackgroundImageView(GameSetting.Inst.JJRouletteBgImage);
		SetRouletteReward();
		
		rouletteBoard.SetData(rewardList, () => { Hide(); _hideDelegate?.Invoke(); } );
		
        AnimationEffect.PopupShowAnimation(GetComponent<UIView>(), delegate {
            SetRouletteReward();
        });
    }

    void SetRouletteReward()
    {
		// Clearing first stops the second fill on show from adding every entry twice.
		rewardList.Clear();
		
		foreach (var v in Datatable.Inst.dtJJRouletteReward)
		{
			rewardList.Add(v.Value);
			
			// The thumbnail index is the ID minus one, so IDs must run from 1 to the list's
			// length; ID 3 fills the third slot.
			rewardThumbnailList[v.Value.ID - 1].SetRouletteData(v.Value);
		}
    }

    public void Hide()
    {
        AnimationEffect.PopupHideAnimation(GetComponent<UIView>(), delegate {
        });
    }

    void SetBackgroundImageView(string imageName)
    {
        ResourceManager.Inst.LoadTexture(imageName, delegate(Texture texture) {
            backgroundImageView.image = texture;
        });
    }

    #region TouchEventHandler
    void TouchGetImmediatelyReward(UIButton button)
    {
		// The tap is ignored while the board reports that a play is already under way.
		if (rouletteBoard.RouletteIsAlreadyPlay())
		{
			return;
		}

        rouletteBoard.ImmediatelyReward();
    }
    #endregion
}
