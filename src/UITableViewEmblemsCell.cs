using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One row of the club emblem popup: up to three emblem marks. Touching one makes it the club's
/// mark on the server, then runs the success action.
/// </summary>
public class UITableViewEmblemsCell : UITableViewCell
{
	[SerializeField]
	private List<UIButton> emblemButtons = new List<UIButton>();
	[SerializeField]
	private List<UIImageView> emblemImages = new List<UIImageView>();

	private List<int> _idEmblems;
	private Action _successAction;

	public void setData(List<int> idEmblems, Action successAction)
	{
		_idEmblems = idEmblems;
		_successAction = successAction;

		for (int i = 0; i < emblemButtons.Count; i++)
		{
			bool isShow = i < idEmblems.Count;
			emblemButtons[i].gameObject.SetActive(isShow);
			if (!isShow)
				continue;

			emblemButtons[i].marker = i;
			UIImageView imageView = emblemImages[i];
			ResourceManager.Inst.LoadTexture(Datatable.Inst.dtClubEmblem[idEmblems[i]].ThumbImage, (Texture texture) =>
			{
				imageView.image = texture;
			});
		}
	}

	private void TouchEmblemButton(UIButton button)
	{
		SceneManager.Inst.ShowLoadingView(0.3f);
		LSHandler.Inst.doGuildMark(_idEmblems[button.marker], (object doGuildMarkResult) =>
		{
			SceneManager.Inst.HideLoadingView();
			if (doGuildMarkResult == null)
			{
				if (_successAction != null)
					_successAction();
			}
			else
			{
				SSAlertView.ShowConfirmAlertView((string)doGuildMarkResult, null);
			}
		});
	}
}
