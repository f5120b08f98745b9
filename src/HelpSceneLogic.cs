/*
 * Help scene that lists home popups as feed cells. SceneInit builds _showFeedList from the
 * client's homePopupList and then wires the table delegates. The table is reloaded only after the
 * show animation ends, which is also when the name-rolling animation starts. Tapping a cell
 * reopens that popup through BottomBar.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HelpSceneLogic : LSSceneLogic
{
	[SerializeField]
	private GameObject feedPopupPrefab;

	[SerializeField]
	private UITableView feedTableView;

	[SerializeField]
	private UserNameRollingViewGroup userNameRollingViewGroup;

	private List<LSHandler.FeedCustomPopup> _showFeedList = new List<LSHandler.FeedCustomPopup>();

	protected override void SceneInit()
	{
		base.SceneInit();
		SceneManager.Inst.SetDefaultBackbuttonDelegate();
		// The list is built before the delegates are set, so CountOfCell already sees the final
		// list.
		MakeFeedData();
		feedTableView.makeCellDelegate = MakeCell;
		feedTableView.countOfCellDelegate = CountOfCell;
		feedTableView.selectCellDelegate = SelectCell;
	}

	protected override void ShowAnimation(Action endOfShowAnimation, Action endedShowAnimationEvent)
	{
		Action obj = delegate
		{
			feedTableView.Reload(isAnimation: false);
			userNameRollingViewGroup.StartAnimation();
		};
		base.ShowAnimation(endOfShowAnimation, obj);
	}

	private void MakeFeedData()
	{
		_showFeedList.Clear();
		for (int i = 0; i < LSHandler.Inst.clientData.homePopupList.Count; i++)
		{
			LSHandler.FeedCustomPopup feedCustomPopup = MakeFeedCoustomPopup(LSHandler.Inst.clientData.homePopupList[i]);
			if (feedCustomPopup != null)
			{
				_showFeedList.Add(feedCustomPopup);
			}
		}
	}

	private int CountOfCell(UITableView tableView)
	{
		return _showFeedList.Count;
	}

	private GameObject MakeCell(UITableView tableView, int index)
	{
		// A pooled cell with this identifier is reused when one is available; only otherwise is a
		// new one made from feedPopupPrefab.
		GameObject gameObject = tableView.GetCellObjectInReusedPool("UITableViewFeedPopupCell");
		if (gameObject == null)
		{
			gameObject = UnityEngine.Object.Instantiate(feedPopupPrefab);
		}
		gameObject.GetComponent<UITableViewFeedCell>().SetData(_showFeedList[index]);
		gameObject.GetComponent<UITableViewFeedCell>().SetNolimited();
		// Every cell handed out, whether reused or new, is added to the rolling group.
		userNameRollingViewGroup.Add(gameObject);
		return gameObject;
	}

	private void SelectCell(UITableView tableView, int index, UITableViewCell cell)
	{
		LSHandler.FeedCustom feedData = _showFeedList[index];
		// The list holds only FeedCustomPopup entries, so this cast does not yield null.
		SelectFeedCustomPopup(feedData as LSHandler.FeedCustomPopup, index);
	}

	private void SelectFeedCustomPopup(LSHandler.FeedCustomPopup feedCustomPopup, int index)
	{
		BottomBar.Inst.ShowHomePopup(feedCustomPopup.idPopup, delegate
		{
		});
		BottomBar.Inst.SetNolimitedHomePopup();
	}

	private void TouchBackButton(UIButton button)
	{
		SceneManager.Inst.BackSceneAsync();
	}

	private LSHandler.FeedCustomPopup MakeFeedCoustomPopup(int idPopup)
	{
		// Ids missing from dtHomePopup, and rows whose PopupType is not 2, return null and are
		// left out of the feed.
		if (!Datatable.Inst.dtHomePopup.ContainsKey(idPopup))
		{
			return null;
		}
		// The row is copied into a keyed dictionary, which is passed with the new popup object to
		// AL.Util.GetFields. customType is fixed at 1 and iExpire at 0.
		Dictionary<object, object> dictionary = new Dictionary<object, object>();
		_Datatable.HomePopup homePopup = Datatable.Inst.dtHomePopup[idPopup];
		dictionary["customType"] = 1;
		dictionary["idPopup"] = idPopup;
		dictionary["idSender"] = homePopup.FeedSender;
		dictionary["idMessage"] = homePopup.FeedMessage;
		dictionary["sLeftImagePath"] = homePopup.FeedLeftImagePath;
		dictionary["sRightImagePath"] = homePopup.FeedRightImagePath;
		dictionary["iExpire"] = 0;
		if (homePopup.PopupType == 2)
		{
			LSHandler.FeedCustomPopup feedCustomPopup = new LSHandler.FeedCustomPopup();
			AL.Util.GetFields(feedCustomPopup, dictionary);
			return feedCustomPopup;
		}
		return null;
	}
}
