/*
 * Drives the club rank reward scene: it lists every club rank tier, highlights the tier that holds
 * the club's points, shows this week's reward window and a countdown to the reward day, and lets
 * the player claim the rank reward and the bonus reward. SceneInit calls CustomInit. With a club,
 * it fetches the guild detail from the server and builds the list from the guild's points; without
 * one, it builds the list for zero points. MakeData fills idList and curRankIndex, then hands
 * MakeCell and CountOfCell to the table view. UpdateRemainTime ticks once a second, and both claim
 * handlers check a per-day flag and the server weekday before calling the server.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;

public class ClubRankRewardLogic : LSSceneLogic {
	[SerializeField]
	private GameObject noClubGameObject;
	[SerializeField]
	private ClubInformation clubInformation;
	[SerializeField]
	private UILabel tipLabel;
	[SerializeField]
	private UILabel remainTimeLabel;
	[SerializeField]
	private GameObject getRewardButton;
	[SerializeField]
	private UITableView clubRewardTableView;
	[SerializeField]
	private GameObject clubRewardCellPrefab;
	[SerializeField]
	private ClubRewardPopupView clubRewardPopupView;
	[SerializeField]
	private BattleRewardItem battleRewardItem;
	[SerializeField]
	private ItemPopupView bonusRewardListPopup;
	/// <summary>
	/// Rank IDs in ascending ID order; table row index N shows the rank whose ID is idList[N].
	/// </summary>
	private List<int> idList = new List<int>();
	/// <summary>
	/// Row to highlight as the club's current rank; stays -1 when no row matches.
	/// </summary>
	private int curRankIndex = -1;
	int BonusCircleRwdPointUnit = 6000;  // 포인트 누적당 보상 
	int BonusCircleRwdPointMin = 30000;	 // 최소 포인트 
	int BonusCircleRwdMaxCount = 20;	 // 누적 수령 최대 횟수

	protected override void SceneInit() {
		base.SceneInit();
		SceneManager.Inst.SetDefaultBackbuttonDelegate();

		CustomInit();
	}

	private void CustomInit() {
		long userGuildUid = LSHandler.Inst.user.uidGuild;
		// A uidGuild of 0 means the user has no club, so the club panel and claim button are
		// hidden and the list is built for 0 points.
		if (userGuildUid != 0) {
			noClubGameObject.SetActive(false);
			clubInformation.gameObject.SetActive(true);
			getRewardButton.SetActive(true);
			// The loading view stays up until the server callback, which hides it whether the call
			// succeeded or failed.
			SceneManager.Inst.ShowLoadingView();
			LSHandler.Inst.doGuildInfoDetail(userGuildUid, delegate (object doGuildInfoDetailResult) {
				SceneManager.Inst.HideLoadingView();
				// A null result means success, and the detail is then read from the
				// guildInfoDetails cache under this uid; any other result is an error string shown
				// as it stands.
				if (doGuildInfoDetailResult == null) {
					LSHandler.GuildInfoDetail userGuildInfoDetail = LSHandler.Inst.guildInfoDetails[userGuildUid];
					clubInformation.setData(userGuildInfoDetail.guild);
					MakeData(userGuildInfoDetail.guild.iPoint);
				}
				else {
					SSAlertView.ShowConfirmAlertView((string)doGuildInfoDetailResult);
				}
			});
		}
		else {
			noClubGameObject.SetActive(true);
			clubInformation.gameObject.SetActive(false);
			getRewardButton.SetActive(false);
			MakeData(0);
		}

		// serverOffsetTime is treated as milliseconds since 1970-01-01, giving the server-adjusted
		// current date and time.
		DateTime localTime = new DateTime(1970, 1, 1) + TimeSpan.FromMilliseconds(LSHandler.Inst.serverOffsetTime);
		int dayOfWeek = (int)localTime.DayOfWeek;
		// Steps back to Monday of the current week: Sunday (0) goes back 6 days, any other day
		// goes back dayOfWeek-1. For Wednesday (3) it goes back 2 days to Monday, and the end date
		// is Monday+5, the Saturday.
		DateTime startDateTime = localTime.Date.AddDays(- (dayOfWeek == 0 ? 6 : dayOfWeek - 1));
		DateTime endDateTime = startDateTime.AddDays(5);
        tipLabel.text = string.Format(DatatableManager.GetUIText(UIText.CLUB_RANKREWARD_REWARD_TIP), startDateTime.Year, startDateTime.Month, startDateTime.Day, endDateTime.Year, endDateTime.Month, endDateTime.Day);

		// Cancelling first keeps a repeated CustomInit from stacking timers; the first tick runs
		// at once, then every second.
		CancelInvoke("UpdateRemainTime");
		InvokeRepeating("UpdateRemainTime", 0, 1);
	}

	/// <summary>
	/// A rank matches when RankRange_Min &lt;= clubPoint &lt;= RankRange_Max, inclusive at both
	/// ends. If several ranges match, the last one enumerated wins. SortedList.Add throws on a
	/// duplicate ID.
	/// </summary>
	private void MakeData(int clubPoint) {
		int dt_id = 0;
		SortedList<int, int> sortedClubRankList = new SortedList<int, int>();
		foreach (_Datatable.ClubRank clubRank in Datatable.Inst.dtClubRank.Values) {
			sortedClubRankList.Add(clubRank.ID, clubRank.RankRange_Min);
			if (clubRank.RankRange_Min <= clubPoint && clubRank.RankRange_Max >= clubPoint) {
				dt_id = clubRank.ID;
			}
		}

		foreach (int id in sortedClubRankList.Keys) {
			idList.Add(id);
		}
		// IndexOfKey returns -1 when dt_id is not a key, so with no matching range no row is
		// highlighted unless a rank has ID 0.
		curRankIndex = sortedClubRankList.IndexOfKey(dt_id);

		clubRewardTableView.makeCellDelegate = MakeCell;
		clubRewardTableView.countOfCellDelegate = CountOfCell;
		clubRewardTableView.Reload();
	}

	private void UpdateRemainTime() {
		DateTime localTime = new DateTime(1970, 1, 1) + TimeSpan.FromMilliseconds(LSHandler.Inst.serverOffsetTime);
		int dayOfWeek = (int)localTime.DayOfWeek;

		// 결산하는 당일
		if (dayOfWeek == ClubSetting.Inst.ClubRwdDay) {
			remainTimeLabel.text = "00:00:00";
		}
		// 결산일 하루 전에는 00:00:00 까지 카운트
		else if (dayOfWeek == ClubSetting.Inst.GetClubRwdDayBeforeOneDay()) {
			// Time left until the next midnight; at 21:30:15 the label reads 02:29:45.
			TimeSpan time = localTime.Date.AddDays(1) - localTime;
			remainTimeLabel.text = string.Format("{0:00}:{1:00}:{2:00}", time.Hours, time.Minutes, time.Seconds);
		}
		// 그 이후에는 D-OO 로 표시
		else {
			// Counts days forward to the reward day, wrapping Saturday (6) to Sunday (0). With
			// today Tuesday (2) and reward day Sunday (0), it steps 3,4,5,6,0 and gives 5.
			// ClubRwdDay must be 0 to 6, or the loop never ends.
			int remainDay = 0;
			int tempDay = dayOfWeek;
			while (tempDay != ClubSetting.Inst.ClubRwdDay) {
				tempDay++;
				remainDay++;
				if (tempDay == (int)DayOfWeek.Saturday + 1) tempDay = 0;
			}
			remainTimeLabel.text = remainDay + DatatableManager.GetUIText(UIText.USER_INFO_PERIOD_ITEM_DAYS);
		}
	}

	private void TouchBackButton(UIButton button) {
		SceneManager.Inst.BackSceneAsync();
	}

	private void TouchRankingButton(UIButton button) {
		ClubRankingLogic.TouchRankingButtonFromOtherScene();
	}

	private void TouchHintButton(UIButton button) {
		LSUIHandler.Inst.clubHelpType = ClubHelpType.Hint;
		SceneManager.Inst.LoadSceneAsync("ClubHelp");
	}

	private void TouchGetRewardButton(UIButton button) {
		if (ClubMenuLogic.CheckAndLoadClubMenuFromOtherScene()) {
			return;
		}

		// Whole days since the epoch, by integer division; a flag equal to today means the reward
		// was already claimed today.
		int today = (int)(LSHandler.Inst.serverOffsetTime / Defines.OneDayMillis);

		if (LSHandler.Inst.flags.ContainsKey("guildPointReward") && LSHandler.Inst.flags["guildPointReward"].iValue == today) {
			SSAlertView.ShowConfirmAlertView(UIText.CLUB_RANKREWARD_ALREADY_GET_REWARD);
		}
		else {
			int dayOfWeek = LSHandler.Inst.serverDayOfWeek;
			// Claiming uses serverDayOfWeek, not the date computed in UpdateRemainTime, and is
			// allowed only on the reward day.
			if (dayOfWeek == ClubSetting.Inst.ClubRwdDay) {
				LSHandler.Inst.doGuildPointReward(delegate (object doGuildPointRewardResult) {
					if(doGuildPointRewardResult == null) {
						LSHandler.Reward tempReward = null;
						// Keeps the last reward tagged "guildPointReward"; if none is found, the
						// player gets an alert instead of a reward display.
						foreach(LSHandler.Reward reward in LSHandler.Inst.rewards) {
							if (LSHandler.isCorrectReward(reward, "guildPointReward")) {
								tempReward = reward;
							}
						}

						if(tempReward != null) {
							battleRewardItem.ShowReward(tempReward);
						}
						else {
							SSAlertView.ShowConfirmAlertView(UIText.CLUB_RANKREWARD_GET_REWARD_F_RANK);
						}
					}
					else {
						// Two known server codes map to fixed UI texts; any other code goes
						// through GetServerErrorText.
						string resultText;
						switch ((string)doGuildPointRewardResult) {
							case "INVALID_GUILD_REWARD_DAY":
								resultText = DatatableManager.GetUIText(UIText.CLUB_RANKREWARD_CANT_GET_REWARD);
								break;
							case "ALREADY_GUILD_REWARD":
								resultText = DatatableManager.GetUIText(UIText.CLUB_RANKREWARD_ALREADY_GET_REWARD);
								break;
							default:
								resultText = DatatableManager.GetServerErrorText((string)doGuildPointRewardResult);
								break;
						}

						SSAlertView.ShowConfirmAlertView(resultText);
					}
				});
			}
			else {
				SSAlertView.ShowConfirmAlertView(UIText.CLUB_RANKREWARD_CANT_GET_REWARD);
			}
		}
	}

	private void TapRewardItemPopup(UITapGestureRecognizer tapGestureRecognizer) {
		battleRewardItem.HideItem();
	}

	/// <summary>
	/// Reuses a pooled cell when one exists, else instantiates the prefab. The cell gets the popup
	/// view to open and is highlighted when its row is curRankIndex.
	/// </summary>
	private GameObject MakeCell(UITableView tableView, int index) {
		_Datatable.ClubRank tempClubRank = Datatable.Inst.dtClubRank[idList[index]];

		GameObject cellObject = tableView.GetCellObjectInReusedPool("ClubRankRewardCell");

		if (cellObject == null) {
			cellObject = Instantiate(clubRewardCellPrefab) as GameObject;
		}

		UITableViewClubRankRewardCell cell = cellObject.GetComponent<UITableViewClubRankRewardCell>();
		cell.clubRewardPopupView = clubRewardPopupView;
		cell.SetData(tempClubRank, curRankIndex == index);

		return cellObject;
	}

	private int CountOfCell(UITableView tableView) {
		return idList.Count;
	}

	/// <summary>
	/// Same flow as TouchGetRewardButton, but with the bonus flag and bonus error codes. On success
	/// it shows the whole LSHandler.Inst.rewards list, not only the matched entry.
	/// </summary>
	private void TouchGetBonusCircleReward() {
		// 클럽 누적 보상 
		if (ClubMenuLogic.CheckAndLoadClubMenuFromOtherScene()) {
			return;
		}

		int today = (int)(LSHandler.Inst.serverOffsetTime / Defines.OneDayMillis);

		if (LSHandler.Inst.flags.ContainsKey("guildBonusCircleReward") && LSHandler.Inst.flags["guildBonusCircleReward"].iValue == today) {
			SSAlertView.ShowConfirmAlertView(UIText.CLUB_RANKREWARD_ALREADY_GET_REWARD);
		}
		else {
			int dayOfWeek = LSHandler.Inst.serverDayOfWeek;
			if (dayOfWeek == ClubSetting.Inst.ClubRwdDay) {
				LSHandler.Inst.doGuildBonusCircleReward(delegate (object doguildBonusCircleRewardResult) {
					if (doguildBonusCircleRewardResult == null) {
						LSHandler.Reward tempReward = null;
						foreach (LSHandler.Reward reward in LSHandler.Inst.rewards) {
							if (LSHandler.isCorrectReward(reward, "guildBonusCircleReward")) {
								tempReward = reward;
							}
						}

						if (tempReward != null) {
							bonusRewardListPopup.SeparateShow(LSHandler.Inst.rewards);
						}
						else {
							SSAlertView.ShowConfirmAlertView(UIText.CLUB_BONUSREWARD_EMPTY);
						}
					}
					else {
						string resultText;
						switch ((string)doguildBonusCircleRewardResult) {
							case "INVALID_GUILD_BONUS_REWARD_DAY":
								resultText = DatatableManager.GetUIText(UIText.CLUB_RANKREWARD_CANT_GET_REWARD);
								break;
							case "ALREADY_GUILD_BONUS_REWARD":
								resultText = DatatableManager.GetUIText(UIText.CLUB_RANKREWARD_ALREADY_GET_REWARD);
								break;
							default:
								resultText = DatatableManager.GetServerErrorText((string)doguildBonusCircleRewardResult);
								break;
						}

						SSAlertView.ShowConfirmAlertView(resultText);
					}
				});
			}
			else {
				SSAlertView.ShowConfirmAlertView(UIText.CLUB_RANKREWARD_CANT_GET_REWARD);
			}
		}
	}

	/// <summary>
	/// Opens the bonus reward list in the shared popup view.
	/// </summary>
	private void ShowBonusRewardList() {
		clubRewardPopupView.BonusRewardShow();
	}

}
