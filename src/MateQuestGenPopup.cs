/*
 * Shows a popup announcing a new mate quest. Show plays a sound, loads the thumbnail of the
 * servant tied to the quest's mate, sets the description text and runs the show animation.
 * HidePopup runs the hide animation, then calls the stored callback once and clears it.
 */
using System;
using UnityEngine;

public class MateQuestGenPopup : MonoBehaviour
{
	[SerializeField]
	private UILabel questGetTitleLabel;

	[SerializeField]
	private UILabel questDescLabel;

	[SerializeField]
	private UIImageView ServantThumbnail;

	private Action _hideDelegate;

	private LSHandler.MateQuest _mateQuest;

	public void Show(LSHandler.MateQuest mateQuest, string questDesc, Action hideDelegate = null)
	{
		_hideDelegate = hideDelegate;
		SoundManager.Inst.PlayEffect(SoundEffect.CREATE_QUEST, false, true);
		CustomInit(mateQuest, questDesc);
		AnimationEffect.PopupShowAnimation(base.GetComponent<UIView>(), delegate
		{
		});
	}

	private void CustomInit(LSHandler.MateQuest mateQuest, string questDesc)
	{
		// Looks up the servant via the mate table without checking that the mate ID exists, unlike
		// LoadMateThumbnail.
		ResourceManager.Inst.LoadTexture(DatatableManager.GetServantImageNameByID(Datatable.Inst.dtMate[mateQuest.idMate].ServantID, ServantImageType.Thumb), delegate(Texture tex)
		{
			ServantThumbnail.image = tex;
		});
		_mateQuest = mateQuest;
		questDescLabel.text = questDesc;
	}

	private void HidePopup()
	{
		AnimationEffect.PopupHideAnimation(base.GetComponent<UIView>(), delegate
		{
			if (_hideDelegate != null)
			{
				_hideDelegate();
			}
			// Cleared after use so a later hide does not call the same callback again.
			_hideDelegate = null;
		});
	}

	private void LoadMateThumbnail()
	{
		// Loads only when both the mate and its servant exist in the tables.
		if (Datatable.Inst.dtMate.ContainsKey(_mateQuest.idMate) && Datatable.Inst.dtServant.ContainsKey(Datatable.Inst.dtMate[_mateQuest.idMate].ServantID))
		{
			ResourceManager.Inst.LoadTexture(DatatableManager.GetServantImageNameByID(Datatable.Inst.dtMate[_mateQuest.idMate].ServantID, ServantImageType.Thumb), delegate(Texture tex)
			{
				ServantThumbnail.image = tex;
			});
		}
	}
}
