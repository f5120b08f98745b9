/*
 * Shows a popup for one mate reward buff, looked up by id in the mate reward table, and on close
 * can list item rewards before hiding. Show stores the id and close callback, fills the labels
 * through CustomInit according to how the buff was paid for, then plays a sound and the show
 * animation. The close button runs HidePopup, which filters the handler's current rewards into the
 * item popup and calls the stored callback once the hide animation ends.
 */
using System.Collections.Generic;
using UnityEngine;

public class MateActionBuffPopup : MonoBehaviour {
	/// <summary>
	/// Payment kind that picks the price column and text template in CustomInit. Members start at
	/// 1, so a value of 0 matches none of them.
	/// </summary>
	public enum BuffPayType
	{
		Random = 1
		, Certain_cookie
		, Certain_Crystal
	}
	#region serializeFiled
	[SerializeField] private UILabel buffTitle;			// 버프 이름
	[SerializeField] private UILabel buffUseDesc;		// 버프 소모
	[SerializeField] private UILabel buffDetailDesc;	// 버프 상세 정보
	[SerializeField] private UIImageView buffThumbnail;	// 버프 종이(흘러가는 애니메이션)
	[SerializeField] private ItemPopupView itemPopupView;	// 보상 팝업
	[SerializeField] private UILabel buffActiveDesc;	// 버프 발동 횟수
	#endregion
	/// <summary>
	/// Close callback passed to Show. The hide completion calls it and then clears it.
	/// </summary>
	private System.Action _hideDelegate;
	/// <summary>
	/// Mate reward table key, set by Show and read by CustomInit and HidePopup.
	/// </summary>
	private int _mateRewardId;

	public void Show(int id, BuffPayType buffType, System.Action hideDelegate = null)
	{
		_hideDelegate = hideDelegate;
		_mateRewardId = id;

		CustomInit(buffType);
		SoundManager.Inst.PlayEffect(SoundEffect.ACTIVE_BUFF);
		AnimationEffect.PopupShowAnimation(GetComponent<UIView>(), () => { });

	}
	private void CustomInit(BuffPayType buffType)
	{
		// The thumbnail is assigned inside the load callback, not at this point.
		ResourceManager.Inst.LoadTexture(Datatable.Inst.dtMateReward[_mateRewardId].ThumnailPath, (Texture tex) => { buffThumbnail.image = tex; });
		buffTitle.text = Datatable.Inst.dtMateReward[_mateRewardId].Name;
		int buffPriceValue = 0;
		// A pay type outside the three members leaves buffActiveDesc showing its previous text.
		switch (buffType)
		{
			case BuffPayType.Random:
				buffPriceValue = Datatable.Inst.dtMateReward[_mateRewardId].Price_Random;
				buffActiveDesc.text = LSUIHandler.Inst.StringBuilderAppendFormat(DatatableManager.GetUIText(UIText.MATE_BUFF_ACTIVE), buffPriceValue.ToString());
				break;
			case BuffPayType.Certain_cookie:
				buffPriceValue = Datatable.Inst.dtMateReward[_mateRewardId].Price_Certain;
				buffActiveDesc.text = LSUIHandler.Inst.StringBuilderAppendFormat(DatatableManager.GetUIText(UIText.MATE_BUFF_ACTIVE), buffPriceValue.ToString());
				break;
			case BuffPayType.Certain_Crystal:
				buffPriceValue = Datatable.Inst.dtMateReward[_mateRewardId].Price_Crystal;
				buffActiveDesc.text = LSUIHandler.Inst.StringBuilderAppendFormat(DatatableManager.GetUIText(UIText.MATE_BUFFPOPUP_CRYSTAL_CONSUME_DESC), buffPriceValue.ToString());
				break;
		}
		// The table Value is multiplied by 100 before it goes into the description, so a Value of
		// 0.25 is inserted as 25.
		buffDetailDesc.text = LSUIHandler.Inst.StringBuilderAppendFormat(Datatable.Inst.dtMateReward[_mateRewardId].Desc, (Datatable.Inst.dtMateReward[_mateRewardId].Value * 100));
	}
	
	#region callbackMethod
	private void TouchCloseButton(UIButton button)
	{
		HidePopup();
	}
	#endregion
	private void HidePopup()
	{
		// The reward popup is built only when this row's Item_Rwd_Type is not the string "0".
		if (Datatable.Inst.dtMateReward[_mateRewardId].Item_Rwd_Type != "0")
		{
			// Works on a copy of the handler's reward list.
			List<LSHandler.Reward> clonerewards = new List<LSHandler.Reward>(LSHandler.Inst.rewards);
			List<LSHandler.Reward> eventrewards = new List<LSHandler.Reward>();
			for (int i = 0; i < clonerewards.Count; i++)
			{
				// Only rewards that isCorrectReward accepts under either mate reaction key are
				// considered. Their first two values are parsed as item id and count, and
				// int.Parse throws if either is not an integer.
				if (LSHandler.isCorrectReward(clonerewards[i], "mateReactionType", "Item", new int[] { 0, 1 }) || LSHandler.isCorrectReward(clonerewards[i], "mateReaction", "Item", new int[] { 0, 1 }))
				{
					int itemId = int.Parse(clonerewards[i].values[0]);
					int itemCount = int.Parse(clonerewards[i].values[1]);
					if (itemId == MateSetting.Inst.MateRewardItemId)
					{
						// 초코칩은 팝업창에 보이지 않게
						continue;
					}
					// Zero or negative counts are dropped.
					if (itemCount > 0)
						eventrewards.Add(clonerewards[i]);
				}
			}
			// The popup is shown even when every reward was filtered out.
			itemPopupView.Show(eventrewards, UIText.ELECTION_REWARD_POPUP_REWARD, false,true);
		}
		AnimationEffect.PopupHideAnimation(GetComponent<UIView>(), () =>
		{
			if (_hideDelegate != null)
				_hideDelegate();
			_hideDelegate = null;
		});
	}
}
