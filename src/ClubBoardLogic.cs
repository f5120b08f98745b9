/*
 * Runs the club board scene: the club notice sits above a paged table, and the table lists either
 * board posts or club log entries, chosen by LSUIHandler.Inst.boardType. CustomInit sets the
 * table's delegates for that mode and requests the first page. makeBoardDataList or
 * makeLogDataList then copies the handler's list and pads it with empty entries for the next-more
 * cell at index 0 and the prev-more cell at the end. The cell, height and select delegates read
 * that padded list and needPrevMoreCell, so both must be settled before Reload. Popup callbacks
 * reset paging after a post is written or deleted.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class ClubBoardLogic : LSSceneLogic
{
	public enum SceneType
	{
		Board,
		Log,
	}

	[SerializeField]
	private UIScrollView noticeScrollView;
	[SerializeField]
	private UIView noticeContentView;
	[SerializeField]
	private UILabel noticeLabel;
	[SerializeField]
	private UITableView boardTableView;
	[SerializeField]
	private GameObject clubBoardTableVIewCellPrefab;
	[SerializeField]
	private GameObject prevMoreClubBoardCellPrefab;
	[SerializeField]
	private GameObject nextMoreClubBoardCellPrefab;
	[SerializeField]
	private ClubInformation clubInformation;
	[SerializeField]
	private ClubBoardPopupLogic clubBoardPopupLogic;
	[SerializeField]
	private UIView showNoticeWritePopupButton;
	[SerializeField]
	private UILabel subTitleLabel;

	/// <summary>
	/// Board rows as shown, padding entries included; replaced wholesale on each successful load.
	/// </summary>
	List<LSHandler.GuildBoard> dataList = new List<LSHandler.GuildBoard>();
	List<LSHandler.GuildLog> logDataList = new List<LSHandler.GuildLog>();
	/// <summary>
	/// Space kept above and below the notice text; counted twice when sizing the notice content.
	/// </summary>
	float noticeMarginY = 18f;
	/// <summary>
	/// Page size for each request, and the threshold below which a prev load counts as having
	/// reached the end.
	/// </summary>
	int maxCellCount = 10;
	/// <summary>
	/// Size of the handler's list after the previous load; 0 marks a fresh start, which skips the
	/// scroll adjustment.
	/// </summary>
	long prevDataListCount;
	/// <summary>
	/// While true, an empty entry is appended as the prev-more cell and the last row is treated as
	/// that cell; cleared once a load shows nothing further remains.
	/// </summary>
	bool needPrevMoreCell = true;
	/// <summary>
	/// Set to true on every reset, so each non-empty load puts the next-more placeholder at index
	/// 0.
	/// </summary>
	bool needNextMoreCell = true;

	protected override void SceneInit()
	{
		base.SceneInit();

		SceneManager.Inst.SetDefaultBackbuttonDelegate();
		CustomInit();
	}

	protected override void ShowAnimation(Action endOfShowAnimation, Action endedShowAnimationEvent)
	{
		base.ShowAnimation(endOfShowAnimation, delegate {
			ClubMenuLogic.CheckAndLoadClubMenuFromOtherScene();
		});
	}

	void CustomInit()
	{
		// Clears paging state so the next load counts as a first page; also the full reload path
		// after a new post, or after a delete empties the list.
		prevDataListCount = 0;
		needPrevMoreCell = true;
		needNextMoreCell = true;

		switch(LSUIHandler.Inst.boardType) {
		case SceneType.Board:
			subTitleLabel.text = DatatableManager.GetUIText (UIText.CLUB_BOARD_TITLE);
			boardTableView.makeCellDelegate = MakeCell;
			boardTableView.countOfCellDelegate = CountOfCell;
			boardTableView.selectCellDelegate = SelectCellDelegate;
			boardTableView.heightOfCellDelegate = HeightCell;
			break;
		case SceneType.Log:
			// The log view hides the write button; only the board mode wires the post delegates.
			showNoticeWritePopupButton.gameObject.SetActive (false);
			subTitleLabel.text = DatatableManager.GetUIText(UIText.CLUB_SETTING_MEMBER_LOG);
			boardTableView.makeCellDelegate = LogMakeCell;
			boardTableView.countOfCellDelegate = LogCountOfCell;
			boardTableView.selectCellDelegate = LogSelectCellDelegate;
			boardTableView.heightOfCellDelegate = LogHeightCell;
			break;
		}

		SetNotice ();

		// Nothing is requested when uidGuild is 0; the club header is filled only if that guild's
		// details are cached, and the first page is asked for with uid 0 and direction "prev".
		if(LSHandler.Inst.user.uidGuild != 0){
			if(LSHandler.Inst.guildInfoDetails.ContainsKey(LSHandler.Inst.user.uidGuild))
			{
				clubInformation.setData (LSHandler.Inst.guildInfoDetails[LSHandler.Inst.user.uidGuild].guild);
			}

			switch(LSUIHandler.Inst.boardType) {
			case SceneType.Board:
				makeBoardDataList (0,"prev",maxCellCount);			
				break;
			case SceneType.Log:
				makeLogDataList (0,"prev",maxCellCount);
				break;
			}
		}
	}

	void SetNotice()
	{
		if (LSHandler.Inst.user.uidGuild != 0) {
			if(LSHandler.Inst.guildInfoDetails.ContainsKey(LSHandler.Inst.user.uidGuild))
			{
				string notice =LSHandler.Inst.guildInfoDetails [LSHandler.Inst.user.uidGuild].guild.sNotice;
				// A null or empty notice is replaced by the default text from the UI table.
				if (notice == null || notice == string.Empty) {
					notice = DatatableManager.GetUIText (UIText.CLUB_BOARD_DEFAULT_NOTICE);
				}
				noticeLabel.text = notice;
				// Text height plus both margins, but never shorter than the scroll view; text 100
				// high gives 136, which a 200-high view raises to 200.
				float contentHeight = Mathf.Max(noticeLabel.renderer.bounds.size.y+noticeMarginY*2, noticeScrollView.height);

				noticeLabel.height = contentHeight;
				noticeContentView.height = contentHeight;

				Vector3 noticeContentViewPosition = noticeContentView.transform.localPosition;
				// Offsets the content by its excess height: 336 in a 200 view gives y = -136,
				// equal heights give 0.
				noticeContentViewPosition.y = -contentHeight +noticeScrollView.height;
				noticeContentView.transform.localPosition = noticeContentViewPosition;
			}			
		}
	}

	void makeLogDataList(long uidGuildBoard, string direction, int count){
		Debug.LogWarning ("before"+uidGuildBoard+" "+direction+" "+count);
		SceneManager.Inst.ShowLoadingView (0.3f);
		LSHandler.Inst.doGuildLogList (uidGuildBoard, direction, count, delegate (object doGuildLogListResult) {
			// The loading view is hidden first, on success and failure alike.
			SceneManager.Inst.HideLoadingView();
			// A null result means success; any other result is shown as an alert string.
			if(doGuildLogListResult == null) {
				logDataList.Clear();
				// Copies the handler's guildLogList, so the padding inserted below stays out of
				// the handler's own list.
				logDataList = new List<LSHandler.GuildLog>(LSHandler.Inst.guildLogList);
				Debug.LogWarning("dataList.count"+logDataList.Count);
				if(LSHandler.Inst.guildLogList.Count > 0) {
					Debug.LogWarning("LSHandler.Inst.guildLogList.Count"+LSHandler.Inst.guildLogList.Count);
					//  모든 게시글을 다 보여줄 수 없으면 prev More CELL 노출
					if(needPrevMoreCell && direction == "prev") {
						// Drops the prev-more cell when fewer than maxCellCount entries were added
						// since the last load, or the stored firstUidGuildBoard marker is already
						// in the list, then moves the marker to the new last entry; 10 before and
						// 17 now gives 7 < 10.
						if((LSHandler.Inst.guildLogList.Count - prevDataListCount < maxCellCount) ||
							logDataList.FindIndex(delegate (LSHandler.GuildLog board) {
								return board.uidGuildLog == LSUIHandler.Inst.firstUidGuildBoard;
							}) >= 0) {
							needPrevMoreCell = false;
							LSUIHandler.Inst.firstUidGuildBoard = LSHandler.Inst.guildLogList [LSHandler.Inst.guildLogList.Count - 1].uidGuildLog;
						}
					}

					//  NextMore Cell
					if(needNextMoreCell) {
						// The index 0 placeholder must match the index 0 tests in LogMakeCell,
						// LogHeightCell and LogSelectCellDelegate.
						LSHandler.GuildLog emptyData = new LSHandler.GuildLog ();
						logDataList.Insert (0, emptyData);
					}

					//  PrevMore Cell
					if(needPrevMoreCell) {
						// Appended last as the prev-more placeholder, matching the Count-1 checks
						// in the cell delegates.
						LSHandler.GuildLog emptyData = new LSHandler.GuildLog ();
						logDataList.Insert (logDataList.Count, emptyData);
					}

					// On later prev loads, offsets the content by the rows added since the last
					// load; 10 before and 20 now gives y = -10 cell heights.
					if(direction == "prev" && prevDataListCount > 0) {
						boardTableView.SetContentOffset (boardTableView.contentView.transform.localPosition.x,
							-(LSHandler.Inst.guildLogList.Count - prevDataListCount)*clubBoardTableVIewCellPrefab.GetComponent<ClubBoardTableViewCell>().height, false);
					}
					// Stored after the offset so the next load measures its growth against this
					// one.
					prevDataListCount = LSHandler.Inst.guildLogList.Count;
				}

				// Reloads even for an empty list; the second argument is true only for the
				// first-page request with uid 0.
				boardTableView.Reload(true, uidGuildBoard == 0);
			} else {
				Debug.LogWarning("fail"+uidGuildBoard+" "+direction+" "+count);
				SSAlertView.ShowConfirmAlertView(doGuildLogListResult as string);
			}
		});
	}

	/// <summary>
	/// Same flow as makeLogDataList, using guildBoardList and uidGuildBoard; keep both in step when
	/// changing the padding or paging rules.
	/// </summary>
	void makeBoardDataList(long uidGuildBoard, string direction, int count){
		SceneManager.Inst.ShowLoadingView (0.3f);
		LSHandler.Inst.doGuildBoardList (uidGuildBoard, direction, count, delegate (object doGuildBoardListResult) {
			SceneManager.Inst.HideLoadingView();
			if(doGuildBoardListResult == null) {
				dataList.Clear();
				dataList = new List<LSHandler.GuildBoard>(LSHandler.Inst.guildBoardList);

				if(LSHandler.Inst.guildBoardList.Count > 0) {
					//  모든 게시글을 다 보여줄 수 없으면 prev More CELL 노출
					if(needPrevMoreCell && direction == "prev") {
						if((LSHandler.Inst.guildBoardList.Count - prevDataListCount < maxCellCount) ||
							dataList.FindIndex(delegate (LSHandler.GuildBoard board) {
								return board.uidGuildBoard == LSUIHandler.Inst.firstUidGuildBoard;
							}) >= 0) {
							needPrevMoreCell = false;
							LSUIHandler.Inst.firstUidGuildBoard = LSHandler.Inst.guildBoardList [LSHandler.Inst.guildBoardList.Count - 1].uidGuildBoard;
						}
					}

					//  NextMore Cell
					if(needNextMoreCell) {
						LSHandler.GuildBoard emptyData = new LSHandler.GuildBoard ();
						dataList.Insert (0, emptyData);
					}

					//  PrevMore Cell
					if(needPrevMoreCell) {
						LSHandler.GuildBoard emptyData = new LSHandler.GuildBoard ();
						dataList.Insert (dataList.Count, emptyData);
					}

					if(direction == "prev" && prevDataListCount > 0) {
						boardTableView.SetContentOffset (boardTableView.contentView.transform.localPosition.x,
							-(LSHandler.Inst.guildBoardList.Count - prevDataListCount)*clubBoardTableVIewCellPrefab.GetComponent<ClubBoardTableViewCell>().height, false);
					}
					prevDataListCount = LSHandler.Inst.guildBoardList.Count;
				}

				boardTableView.Reload(true, uidGuildBoard == 0);
			} else {
				SSAlertView.ShowConfirmAlertView(doGuildBoardListResult as string);
			}
		});
	}

	/// <summary>
	/// Reuses a pooled cell by identifier before instantiating a prefab. Index 0 is the next-more
	/// cell, and the last index is the prev-more cell while needPrevMoreCell holds; only real rows
	/// get setData.
	/// </summary>
	GameObject MakeCell(UITableView tableView, int index)
	{
		GameObject resultGameObject = null;
		if(index == 0) {			
			resultGameObject = tableView.GetCellObjectInReusedPool("NextMoreClubBoardCell");
			if (resultGameObject == null) {
				resultGameObject = Instantiate (nextMoreClubBoardCellPrefab);
			}
		} else if(index == dataList.Count-1 && needPrevMoreCell) {
			resultGameObject = tableView.GetCellObjectInReusedPool("PrevMoreClubBoardCell");
			if (resultGameObject == null) {
				resultGameObject = Instantiate (prevMoreClubBoardCellPrefab);
			}
		} else {
			resultGameObject = tableView.GetCellObjectInReusedPool("ClubBoardTableViewCell");
			if (resultGameObject == null) {
				resultGameObject = Instantiate (clubBoardTableVIewCellPrefab);
			}
			resultGameObject.gameObject.GetComponent<ClubBoardTableViewCell> ().setData (dataList [index]);
		}
		return resultGameObject;
	}

	/// <summary>
	/// Same layout as MakeCell over logDataList; log entries go to the same
	/// ClubBoardTableViewCell.setData.
	/// </summary>
	GameObject LogMakeCell(UITableView tableView, int index)
	{
		GameObject resultGameObject = null;
		if(index == 0) {			
			resultGameObject = tableView.GetCellObjectInReusedPool("NextMoreClubBoardCell");
			if (resultGameObject == null) {
				resultGameObject = Instantiate (nextMoreClubBoardCellPrefab);
			}
		} else if(index == logDataList.Count-1 && needPrevMoreCell) {
			resultGameObject = tableView.GetCellObjectInReusedPool("PrevMoreClubBoardCell");
			if (resultGameObject == null) {
				resultGameObject = Instantiate (prevMoreClubBoardCellPrefab);
			}
		} else {
			resultGameObject = tableView.GetCellObjectInReusedPool("ClubBoardTableViewCell");
			if (resultGameObject == null) {
				resultGameObject = Instantiate (clubBoardTableVIewCellPrefab);
			}
			resultGameObject.gameObject.GetComponent<ClubBoardTableViewCell> ().setData (logDataList [index]);
		}
		return resultGameObject;
	}

	/// <summary>
	/// Heights come from the prefabs under the same index rules as LogMakeCell, so rows and heights
	/// line up.
	/// </summary>
	float LogHeightCell(UITableView tableView, int index)
	{
		if(index == 0) {
			return nextMoreClubBoardCellPrefab.GetComponent<UITableViewCell> ().height;
		} else if(index == logDataList.Count-1 && needPrevMoreCell) {
			return prevMoreClubBoardCellPrefab.GetComponent<UITableViewCell> ().height;
		}
		return clubBoardTableVIewCellPrefab.GetComponent<ClubBoardTableViewCell> ().height;
	}

	int LogCountOfCell(UITableView tableView)
	{
		return logDataList.Count;
	}

	void LogSelectCellDelegate(UITableView tableView, int index, UITableViewCell cell)
	{
		// Does nothing when the club menu check returns true.
		if(ClubMenuLogic.CheckAndLoadClubMenuFromOtherScene()) {
			return;
		}
		if(index == 0) {
			// The next page starts from index 1, the first real entry after the placeholder; the
			// prev page starts from Count-2, the last real entry before the trailing placeholder.
			makeLogDataList (logDataList [1].uidGuildLog, "next", maxCellCount);
		} else if(index == logDataList.Count-1 && needPrevMoreCell) {
			makeLogDataList (logDataList [logDataList.Count-2].uidGuildLog, "prev", maxCellCount);
		} else {
			// ShowBoardLogPopup takes no callback, so nothing here reacts to it closing.
			clubBoardPopupLogic.ShowBoardLogPopup(logDataList [index]);
		}
	}

	int CountOfCell(UITableView tableView)
	{
		return dataList.Count;
	}

	float HeightCell(UITableView tableView, int index)
	{
		if(index == 0) {
			return nextMoreClubBoardCellPrefab.GetComponent<UITableViewCell> ().height;
		} else if(index == dataList.Count-1 && needPrevMoreCell) {
			return prevMoreClubBoardCellPrefab.GetComponent<UITableViewCell> ().height;
		}
		return clubBoardTableVIewCellPrefab.GetComponent<ClubBoardTableViewCell> ().height;
	}

	void SelectCellDelegate(UITableView tableView, int index, UITableViewCell cell)
	{
		if(ClubMenuLogic.CheckAndLoadClubMenuFromOtherScene()) {
			return;
		}

		if(index == 0) {
			// Same paging rule as LogSelectCellDelegate, applied to dataList.
			makeBoardDataList (dataList[1].uidGuildBoard, "next", maxCellCount);
		} else if(index == dataList.Count-1 && needPrevMoreCell) {
			makeBoardDataList (dataList[dataList.Count-2].uidGuildBoard, "prev", maxCellCount);
		} else {
			clubBoardPopupLogic.ShowPopUp (dataList [index], delegate (ClubBoardPopupLogic.ButtonType buttonType) {
				// After a delete, paging is reset. With entries left, the marker moves to the last
				// entry if the stored one is gone, and a one-entry prev request starts from that
				// last entry; with none left, CustomInit starts over.
				if(buttonType == ClubBoardPopupLogic.ButtonType.GuildBoardDelete) {
					prevDataListCount = 0;
					needPrevMoreCell = true;
					needNextMoreCell = true;
					if(LSHandler.Inst.guildBoardList.Count > 0) {
						if(LSUIHandler.Inst.firstUidGuildBoard != 0) {
							if(LSHandler.Inst.guildBoardList.FindIndex(delegate (LSHandler.GuildBoard board) {
								return board.uidGuildBoard == LSUIHandler.Inst.firstUidGuildBoard;
							}) < 0) {
								LSUIHandler.Inst.firstUidGuildBoard = LSHandler.Inst.guildBoardList [LSHandler.Inst.guildBoardList.Count-1].uidGuildBoard;
							}
						}
						makeBoardDataList(LSHandler.Inst.guildBoardList[LSHandler.Inst.guildBoardList.Count-1].uidGuildBoard, "prev", 1);
					} else {
						CustomInit();
					}
				}
			});		
		}
	}
	void TapNoticeLabel(UITapGestureRecognizer tapGestureRecognizer)
	{	
		// Only a user whose iGuildClass is 1 opens the notice editor; a successful notice write
		// refreshes the label through SetNotice.
		if (LSHandler.Inst.user.iGuildClass != 1) {
			return;
		}
		clubBoardPopupLogic.ShowNoticePopup (noticeLabel.text, delegate(ClubBoardPopupLogic.ButtonType buttonType) {
			if(buttonType == ClubBoardPopupLogic.ButtonType.GuildNoticeWrite) {
				SetNotice();
			}
		});
	}

	void TouchWriteBoardButton(UIButton button)
	{
		if(ClubMenuLogic.CheckAndLoadClubMenuFromOtherScene()) {
			return;
		}
		// Null data opens the popup in write mode; a successful post triggers a full CustomInit
		// reload.
		clubBoardPopupLogic.ShowPopUp (null, delegate (ClubBoardPopupLogic.ButtonType buttonType) {
			if(buttonType == ClubBoardPopupLogic.ButtonType.GuildBoardWrite) {
				CustomInit();
			}
		});
	}

	void TouchBackButton (UIButton button)
	{
		SceneManager.Inst.BackSceneAsync (1, true);
	}
}
