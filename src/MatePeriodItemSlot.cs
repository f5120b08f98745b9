/*
 * Drives one slot of a mate panel in one of two modes: a buff slot filled by SetData or
 * ReloadBuffSlotData from a mate reward, or an item slot filled by SetItemData from an item row.
 * In both modes the slot checks whether the linked effect is still running, judged by its finish
 * time against the server time. If it is, the slot stores it in _effect and starts a one-second
 * repeating UpdateRemainTime that redraws the countdown and stops itself once the effect reports
 * it is disabled. Otherwise a buff slot shows its price and an item slot shows 00:00:00. The touch
 * handlers hand the owner's delegate an id plus this slot's matching reload method, so the owner
 * can refresh the slot after acting on it.
 */
using System;
using UnityEngine;

public class MatePeriodItemSlot : MonoBehaviour
{
	[SerializeField]
	private GameObject _thisGameObject;

	[SerializeField]
	private ItemThumbnail itemThumbnail;

	[SerializeField]
	private UIImageView buffThumbnail;

	[SerializeField]
	private UILabel _remainTimeLabel;

	[SerializeField]
	private UILabel cookieCountLabel;

	[SerializeField]
	private UIImageLabel itemCountLabel;

	/// <summary>
	/// Caller-supplied handler invoked on touch with an id and a reload callback; may be null, in
	/// which case touches do nothing.
	/// </summary>
	private Action<int, Action> _touchSlotDelegate;

	/// <summary>
	/// Effect whose remaining time the repeating UpdateRemainTime tick reads; set only when an
	/// unexpired effect is found.
	/// </summary>
	private LSHandler.Effect _effect;

	private _Datatable.MateReward _mateReward;

	private _Datatable.Item _dtItem;

	private LSHandler.Item _lsItem;

	public void SetData(_Datatable.MateReward mateReward, Action<int, Action> touchSlotDelegate)
	{
		_mateReward = mateReward;
		ResourceManager.Inst.LoadTexture(_mateReward.ThumnailPath, delegate(Texture tex)
		{
			buffThumbnail.image = tex;
		});
		// The marker carries the reward ID so TouchBuffThumbnailButton can report which reward was
		// tapped.
		buffThumbnail.marker = _mateReward.ID;
		_touchSlotDelegate = touchSlotDelegate;
		if (LSHandler.Inst.effects.ContainsKey(Datatable.Inst.dtMateReward[_mateReward.ID].Effect_ID))
		{
			// An effect counts as running only while its finish time is strictly later than the
			// server time; equal times fall to the price branch.
			if (LSHandler.Inst.effects[Datatable.Inst.dtMateReward[_mateReward.ID].Effect_ID].iFinish > LSHandler.Inst.serverTime)
			{
				cookieCountLabel.gameObject.SetActive(false);
				_remainTimeLabel.gameObject.SetActive(true);
				_effect = LSHandler.Inst.effects[Datatable.Inst.dtMateReward[_mateReward.ID].Effect_ID];
				base.InvokeRepeating("UpdateRemainTime", 1f, 1f);
				// Called once directly so the label is filled at once instead of after the first
				// one-second delay.
				UpdateRemainTime();
			}
			else
			{
				// Stops any countdown left over from an earlier fill of this slot before showing
				// the price.
				base.CancelInvoke("UpdateRemainTime");
				cookieCountLabel.gameObject.SetActive(true);
				_remainTimeLabel.gameObject.SetActive(false);
				cookieCountLabel.text = _mateReward.Price_Certain.ToString();
			}
		}
		else
		{
			base.CancelInvoke("UpdateRemainTime");
			cookieCountLabel.gameObject.SetActive(true);
			_remainTimeLabel.gameObject.SetActive(false);
			cookieCountLabel.text = _mateReward.Price_Certain.ToString();
		}
	}

	/// <summary>
	/// Lets the owner stop the countdown, for example when the panel closes.
	/// </summary>
	public void CancelInvoke()
	{
		base.CancelInvoke("UpdateRemainTime");
	}

	/// <summary>
	/// Repeats the buff branch of SetData with the stored reward and keeps the existing touch
	/// delegate; used as the reload callback after a buff tap.
	/// </summary>
	public void ReloadBuffSlotData()
	{
		ResourceManager.Inst.LoadTexture(_mateReward.ThumnailPath, delegate(Texture tex)
		{
			buffThumbnail.image = tex;
		});
		buffThumbnail.marker = _mateReward.ID;
		if (LSHandler.Inst.effects.ContainsKey(Datatable.Inst.dtMateReward[_mateReward.ID].Effect_ID))
		{
			if (LSHandler.Inst.effects[Datatable.Inst.dtMateReward[_mateReward.ID].Effect_ID].iFinish > LSHandler.Inst.serverTime)
			{
				cookieCountLabel.gameObject.SetActive(false);
				_remainTimeLabel.gameObject.SetActive(true);
				_effect = LSHandler.Inst.effects[Datatable.Inst.dtMateReward[_mateReward.ID].Effect_ID];
				base.InvokeRepeating("UpdateRemainTime", 1f, 1f);
				UpdateRemainTime();
			}
			else
			{
				base.CancelInvoke("UpdateRemainTime");
				cookieCountLabel.gameObject.SetActive(true);
				_remainTimeLabel.gameObject.SetActive(false);
				cookieCountLabel.text = _mateReward.Price_Certain.ToString();
			}
		}
		else
		{
			base.CancelInvoke("UpdateRemainTime");
			cookieCountLabel.gameObject.SetActive(true);
			_remainTimeLabel.gameObject.SetActive(false);
			cookieCountLabel.text = _mateReward.Price_Certain.ToString();
		}
	}

	public void SetItemData(_Datatable.Item dtItem, LSHandler.Item lsItem = null, Action<int, Action> touchSlotDelegate = null)
	{
		_dtItem = dtItem;
		_lsItem = lsItem;
		_touchSlotDelegate = touchSlotDelegate;
		itemThumbnail.SetData(_dtItem.ID);
		// With no owned-item record the count shows 0 rather than failing.
		if (_lsItem == null)
		{
			itemCountLabel.text = "0";
		}
		else
		{
			itemCountLabel.text = _lsItem.iCount.ToString();
		}
		if (LSHandler.Inst.effects.ContainsKey(_dtItem.Effect))
		{
			if (LSHandler.Inst.effects[_dtItem.Effect].iFinish > LSHandler.Inst.serverTime)
			{
				_remainTimeLabel.gameObject.SetActive(true);
				_effect = LSHandler.Inst.effects[_dtItem.Effect];
				base.InvokeRepeating("UpdateRemainTime", 1f, 1f);
				UpdateRemainTime();
			}
			else
			{
				base.CancelInvoke("UpdateRemainTime");
				// Item slots keep the time label visible even with no active effect, showing zeros
				// instead of hiding it.
				_remainTimeLabel.gameObject.SetActive(true);
				_remainTimeLabel.text = "00:00:00";
			}
		}
		else
		{
			base.CancelInvoke("UpdateRemainTime");
			_remainTimeLabel.gameObject.SetActive(true);
			_remainTimeLabel.text = "00:00:00";
		}
	}

	/// <summary>
	/// Reload callback for item taps: re-reads the owned item by ID and, if present, refills the
	/// whole slot through SetItemData; if absent, only the count is reset to 0.
	/// </summary>
	private void ReloadItemData()
	{
		if (LSHandler.Inst.items.ContainsKey(_dtItem.ID))
		{
			itemThumbnail.SetData(_dtItem.ID);
			_lsItem = LSHandler.Inst.items[_dtItem.ID];
			SetItemData(_dtItem, _lsItem, _touchSlotDelegate);
		}
		else
		{
			_lsItem = null;
		}
		if (_lsItem == null)
		{
			itemCountLabel.text = "0";
		}
		else
		{
			itemCountLabel.text = _lsItem.iCount.ToString();
		}
	}

	private void TouchBuffThumbnailButton(UITapGestureRecognizer tgr)
	{
		if (_touchSlotDelegate != null)
		{
			// The tapped view's marker was set to the reward ID in SetData.
			_touchSlotDelegate.Invoke(tgr.gameObject.GetComponent<UIImageView>().marker, ReloadBuffSlotData);
		}
	}

	private void TouchItemThumbnailButton(UIButton btn)
	{
		if (_touchSlotDelegate != null)
		{
			_touchSlotDelegate.Invoke(btn.marker, ReloadItemData);
		}
	}

	/// <summary>
	/// Formats one effect's remaining time into the label and returns whether the effect is still
	/// enabled; a false return tells the instance tick to stop repeating. A null label returns
	/// false without drawing, and a null effect shows zeros.
	/// </summary>
	public static bool UpdateRemainTime(LSHandler.Effect effect, UILabel remainTimeLabel)
	{
		if (remainTimeLabel == null)
		{
			return false;
		}
		if (effect == null)
		{
			remainTimeLabel.text = "00:00:00";
			return false;
		}
		string text = string.Empty;
		// With at least one day left only the day count and a localized suffix are shown;
		// otherwise hours, minutes and seconds.
		if (effect.iRemainDay > 0)
		{
			text = effect.iRemainDay + DatatableManager.GetUIText(UIText.USER_INFO_PERIOD_ITEM_DAYS);
		}
		else
		{
			// Minutes and seconds are reduced modulo 60, so hour 1, minute 75 and second 4530
			// display as 01:15:30.
			string text2 = string.Format("{0:00}:{1:00}:{2:00}", effect.iRemainHour, effect.iRemainMinute % 60L, effect.iRemainSecond % 60L);
			text = text2;
		}
		remainTimeLabel.text = text;
		return effect.isEnable;
	}

	private void UpdateRemainTime()
	{
		if (!UpdateRemainTime(_effect, _remainTimeLabel))
		{
			base.CancelInvoke("UpdateRemainTime");
		}
	}
}
