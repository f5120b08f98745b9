/*
 * Rotating home banner strip. Init keeps the server banners whose active window contains the
 * server time, sorts them by descending iOrder, hides the view, and starts loading each texture
 * while a UIKitSynchronizer counts the pending loads. Show waits on that synchronizer, fills the
 * first slot and repeats Next every BannerRefreshSec. Next slides two image views vertically and
 * swaps their roles each time. Init must run before Show.
 */
using System;
using System.Collections.Generic;
using STExtensions;
using UnityEngine;

public class HomeBanner : MonoBehaviour
{
	/// <summary>
	/// Pairs an image view with its date label. Because this is a struct, assigning it copies both
	/// references, and the swap in ChangeBannerAnimation relies on that.
	/// </summary>
	private struct BannerSet
	{
		public UIImageView banner;

		public UILabel date;

		public BannerSet(UIImageView _banner, UILabel _date)
		{
			banner = _banner;
			date = _date;
		}
	}

	private class BannerDataSet
	{
		public LSHandler.Banner banner;

		public Texture texture;

		public BannerDataSet(LSHandler.Banner _banner)
		{
			banner = _banner;
			texture = null;
		}

		public void SetTexture(Texture _texture)
		{
			texture = _texture;
		}
	}

	[SerializeField]
	private UIView _thisView;

	[SerializeField]
	private UIImageView _bannerImageView1;

	[SerializeField]
	private UIImageView _bannerImageView2;

	[SerializeField]
	private UILabel _bannerDateLabel1;

	[SerializeField]
	private UILabel _bannerDateLabel2;

	private BannerSet _showBanner = new BannerSet(null, null);

	private BannerSet _nextBanner = new BannerSet(null, null);

	private List<BannerDataSet> _bannerDatas = new List<BannerDataSet>();

	private UnityEngine.Vector3 _initPosition;

	private int _currentBannerIndex;

	private UIKitSynchronizer synchronizer = new UIKitSynchronizer();

	private DateTime defaultDate = new DateTime(1970, 1, 1);

	private void BannerDataInit()
	{
		_currentBannerIndex = 0;
		_bannerDatas = new List<BannerDataSet>();
		List<LSHandler.Banner> list = new List<LSHandler.Banner>(LSHandler.Inst.serverMessageInfo.banner);
		// Sorts in descending order, so iOrder values 1, 3, 2 become 3, 2, 1.
		list.Sort((LSHandler.Banner banner1, LSHandler.Banner banner2) => banner2.iOrder.CompareTo(banner1.iOrder));
		for (int i = 0; i < list.Count; i++)
		{
			// A banner is kept only when activeStart <= serverTime < activeFinish, so one
			// finishing exactly now is dropped.
			if (!(LSHandler.Inst.serverTime < list[i].activeStart) && !(list[i].activeFinish <= LSHandler.Inst.serverTime))
			{
				_bannerDatas.Add(new BannerDataSet(list[i]));
			}
		}
	}

	public void Init()
	{
		BannerDataInit();
		if (_bannerDatas.Count <= 0)
		{
			_thisView.gameObject.SetActive(value: false);
			return;
		}
		_initPosition = base.transform.localPosition;
		_thisView.alpha = 0f;
		synchronizer.Init();
		for (int i = 0; i < _bannerDatas.Count; i++)
		{
			BannerDataSet bannerData = _bannerDatas[i];
			// The count is raised before each load and lowered in that load's callback, which lets
			// Show's wait event run once the pending loads are done.
			synchronizer.IncreaseCount();
			// bannerData is declared inside the loop, so each callback writes the texture of its
			// own banner.
			ResourceManager.Inst.LoadTexture(bannerData.banner.sBannerImage, delegate(Texture tex)
			{
				bannerData.texture = tex;
				synchronizer.DecreaseCount();
			});
		}
		_showBanner = new BannerSet(_bannerImageView1, _bannerDateLabel1);
		_nextBanner = new BannerSet(_bannerImageView2, _bannerDateLabel2);
	}

	public void Show()
	{
		if (_bannerDatas.Count <= 0)
		{
			return;
		}
		synchronizer.AddWaitEvent(delegate
		{
			_bannerImageView1.image = _bannerDatas[0].texture;
			_bannerDateLabel1.text = GetBannerDate(_bannerDatas[0]);
			ShowAnimation();
			// Cancelling first stops a second Show from adding another repeating Next.
			CancelInvoke("Next");
			InvokeRepeating("Next", GameSetting.Inst.BannerRefreshSec, GameSetting.Inst.BannerRefreshSec);
		});
	}

	public void Hide()
	{
		if (_bannerDatas.Count <= 0)
		{
			return;
		}
		CancelInvoke("Next");
		StopBannerAnimation();
		HideAnimation();
	}

	private void ShowAnimation()
	{
		_thisView.alpha = 0f;
		_thisView.MovePosition(0f, 20f, 0f);
		_thisView.ChangeAlphaAnimation(0.3f, 1f, UIView.AnimationCurveOption.EaseOut);
		_thisView.ChangePositionAnimation(0.3f, _initPosition.x, _initPosition.y, UIView.AnimationCurveOption.EaseOut);
	}

	private void HideAnimation()
	{
		_thisView.ChangeAlphaAnimation(0.3f, 0f, UIView.AnimationCurveOption.EaseOut);
		// Fades out while moving to 20 units above the starting y, over 0.3 s.
		_thisView.ChangePositionAnimation(0.3f, _initPosition.x, _initPosition.y + 20f, UIView.AnimationCurveOption.EaseOut);
	}

	private void Next()
	{
		if (_bannerDatas.Count <= 1)
		{
			return;
		}
		ChangeBannerAnimation(null);
	}

	private void ChangeBannerAnimation(Action endOfAnimation)
	{
		// While either view is unset or still sliding, the slide is skipped and the callback runs
		// at once, so a tick that arrives during a slide is dropped.
		if (_showBanner.banner == null || _nextBanner.banner == null || _showBanner.banner.isAnimationPlaying || _nextBanner.banner.isAnimationPlaying)
		{
			if (endOfAnimation != null)
			{
				endOfAnimation();
			}
		}
		else
		{
			int nextBannerIndex = _currentBannerIndex + 1;
			// The index wraps around: with three banners, index 2 is followed by 0.
			if (nextBannerIndex >= _bannerDatas.Count)
			{
				nextBannerIndex = 0;
			}
			_nextBanner.banner.image = _bannerDatas[nextBannerIndex].texture;
			_nextBanner.date.text = GetBannerDate(_bannerDatas[nextBannerIndex]);
			// The incoming view starts one banner height above. Over 0.5 s the shown view slides
			// down to minus that height while the incoming one slides to 0.
			_nextBanner.banner.transform.localPosition = new Vector3(0f, _nextBanner.banner.height, _nextBanner.banner.transform.localPosition.z);
			_showBanner.banner.ChangePositionAnimation(0.5f, 0f, 0f - _nextBanner.banner.height, UIView.AnimationCurveOption.EaseOut);
			_nextBanner.banner.ChangePositionAnimation(0.5f, 0f, 0f, UIView.AnimationCurveOption.EaseOut, delegate
			{
				if (endOfAnimation != null)
				{
					endOfAnimation();
				}
				// The index changes only when the slide finishes, so a tap during the slide acts
				// on the banner that was shown before it.
				_currentBannerIndex = nextBannerIndex;
			});
			// Roles are swapped right away, so the next rotation moves the opposite pair of views.
			BannerSet bannerSet = _showBanner;
			_showBanner = _nextBanner;
			_nextBanner = bannerSet;
		}
	}

	private void StopBannerAnimation()
	{
		if (_showBanner.banner == null || _nextBanner.banner == null)
		{
			return;
		}
		_showBanner.banner.StopAllAnimation(true);
		_nextBanner.banner.StopAllAnimation(true);
	}

	private string GetBannerDate(BannerDataSet bannerData)
	{
		if (bannerData == null)
		{
			return string.Empty;
		}
		LSHandler.Banner banner = bannerData.banner;
		// A bActiveMarkDate of 0 hides the date text.
		if (banner == null || banner.bActiveMarkDate == 0)
		{
			return string.Empty;
		}
		// markStart is taken as milliseconds after defaultDate. Multiplying by 10,000 converts it
		// to ticks, so 86,400,000 lands one day after defaultDate.
		DateTime dateTime = new DateTime(banner.markStart * 10000 + defaultDate.Ticks);
		DateTime dateTime2 = new DateTime(banner.markFinish * 10000 + defaultDate.Ticks);
		return LSUIHandler.Inst.StringBuilderAppendFormat(DatatableManager.GetUIText(UIText.HOME_BANNER_FULL_DATE_FORMAT), dateTime.ToString(DatatableManager.GetUIText(UIText.HOME_BANNER_DATE_FORMAT)), dateTime2.ToString(DatatableManager.GetUIText(UIText.HOME_BANNER_DATE_FORMAT)));
	}

	private void BannerAction(BannerDataSet bannerData)
	{
		if (bannerData == null)
		{
			return;
		}
		LSHandler.Banner banner = bannerData.banner;
		if (banner == null)
		{
			return;
		}
		// Unknown actions do nothing. GoMileage opens its scene only while a mileage schedule is
		// current.
		switch (banner.sAction)
		{
		case "WebView":
			BannerWebViewAction(banner.sValue);
			break;
		case "GoServantShop":
			BannerChangeSceneAction("ServantShop");
			break;
		case "GoMileage":
			BannerChangeMileageSceneAction();
			break;
		case "GoFondForest":
			BannerChangeSceneAction("FondForest");
			break;
		case "GoLesson":
			BannerChangeSceneAction("Lesson");
			break;
		case "GoCrystalCharge":
			BannerChangeSceneAction("CrystalCharge");
			break;
		case "GoItemShop":
			BannerChangeSceneAction("ItemShop");
			break;
		case "GoElection":
			BannerChangeSceneAction("Election");
			break;
		case "GoVoiceDownload":
			// Sets the Sound tab type before loading GameSetting, so that scene is entered with it
			// selected.
			LSUIHandler.Inst.gameSettingTapType = GameSettingTapType.Sound;
			BannerChangeSceneAction("GameSetting");
			break;
		}
	}

	private void BannerWebViewAction(string url)
	{
		// Empty urls are ignored; others go through GetParamsURL before being opened.
		if (!url.IsEmpty())
		{
			url = LSHandler.Inst.GetParamsURL(url);
			Application.OpenURL(url);
		}
	}

	private void BannerChangeSceneAction(string sceneName)
	{
		if (!(sceneName == null) && !(sceneName == string.Empty))
		{
			SceneManager.Inst.LoadSceneAsync(sceneName);
		}
	}

	private void BannerChangeMileageSceneAction()
	{
		if (LSHandler.Inst.GetCurrentMileageSchedule() != null)
		{
			SceneManager.Inst.LoadSceneAsync("MileageReward");
		}
	}

	private void TapBanner(UITapGestureRecognizer tapGestureRecognizer)
	{
		BannerAction(_bannerDatas[_currentBannerIndex]);
	}
}
