/*
 * Drives a carousel of MatePeriodItemSlot views with buffViewCount slots (five by default).
 * BuffBoxSetData fills it with mate rewards of table type 2. ItemBoxSetData fills it with items of
 * table type 8 or 9, each paired with the player's owned copy. The Touch methods shift every slot
 * one position with a position animation, recycle the slot that wraps off one end, and fill that
 * slot with the next entry. _isAnimation blocks new shifts until finishAni runs. Both carousels
 * share the two middle indices, and the Stop methods cancel pending invokes on the slots.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BuffBoxManager : MonoBehaviour
{
	[SerializeField]
	private UIButton leftButton;

	[SerializeField]
	private UIButton rightButton;

	[SerializeField]
	private GameObject FirstViewPositionObject;

	[SerializeField]
	private GameObject LastViewPositionObject;

	[SerializeField]
	private MateBuffDetailpopup mateBuffDetailPopup;

	[SerializeField]
	private DetailPopupView detailPopupView;

	/// <summary>
	/// Set when a shift starts and cleared by finishAni; while it is true every Touch method
	/// returns at once, so shifts cannot overlap.
	/// </summary>
	private bool _isAnimation;

	/// <summary>
	/// The firstOffset of -2 and lastViewIndex of 4 in the Touch methods match the default of 5,
	/// which places slot offsets -2 to +2 around the middle index.
	/// </summary>
	[SerializeField]
	private int buffViewCount = 5;

	[SerializeField]
	private List<UIView> _periodIteSlot = new List<UIView>();

	[SerializeField]
	private List<_Datatable.MateReward> _mateRewardList = new List<_Datatable.MateReward>();

	/// <summary>
	/// Index of the slot currently in the middle of the view, shared by the buff and item
	/// carousels.
	/// </summary>
	private int _buffSlotListMiddleIndex = 2;

	/// <summary>
	/// Index of the list entry shown in the middle slot, wrapped against _mateRewardList or
	/// _dtItemList depending on which Touch method runs.
	/// </summary>
	private int _buffListMiddleIndex = 2;

	private Dictionary<int, LSHandler.Item> _itemDic = new Dictionary<int, LSHandler.Item>();

	private List<LSHandler.Item> _itemList = new List<LSHandler.Item>();

	private List<_Datatable.Item> _dtItemList = new List<_Datatable.Item>();

	private List<LSHandler.Item> _showItemList = new List<LSHandler.Item>();

	public void ItemBoxSetData()
	{
		// Rebuilt from a snapshot of the owned items and keyed by idItem; if an idItem repeats,
		// the last item wins.
		_itemList = new List<LSHandler.Item>(LSHandler.Inst.items.Values);
		_itemDic.Clear();
		foreach (LSHandler.Item item in _itemList)
		{
			_itemDic[item.idItem] = item;
		}
		LoadDtItemList();
		SetItemData();
	}

	private void LoadDtItemList()
	{
		_dtItemList.Clear();
		foreach (KeyValuePair<int, _Datatable.Item> item in Datatable.Inst.dtItem)
		{
			// Only table items of type 8 or 9 enter the item carousel, in the order the table
			// enumerates them.
			switch (item.Value.Type)
			{
			case 8:
			case 9:
				_dtItemList.Add(item.Value);
				break;
			}
		}
	}

	private void ShowBuffDetailPopup(int id, System.Action action)
	{
		mateBuffDetailPopup.Show(id, action);
	}

	private void ShowItemDetailPopup(int id, System.Action action = null)
	{
		detailPopupView.Show(id, false, action);
	}

	private void SetItemData()
	{
		try
		{
			// Only slots 1 and 2 are filled here, from the first two table items, each with its
			// owned copy or null. Too few items or slots throws, and the exception is only logged.
			if (_itemDic.ContainsKey(_dtItemList[0].ID))
			{
				_periodIteSlot[1].GetComponent<MatePeriodItemSlot>().SetItemData(_dtItemList[0], _itemDic[_dtItemList[0].ID], ShowItemDetailPopup);
			}
			else
			{
				_periodIteSlot[1].GetComponent<MatePeriodItemSlot>().SetItemData(_dtItemList[0], null, ShowItemDetailPopup);
			}
			if (_itemDic.ContainsKey(_dtItemList[1].ID))
			{
				_periodIteSlot[2].GetComponent<MatePeriodItemSlot>().SetItemData(_dtItemList[1], _itemDic[_dtItemList[1].ID], ShowItemDetailPopup);
			}
			else
			{
				_periodIteSlot[2].GetComponent<MatePeriodItemSlot>().SetItemData(_dtItemList[1], null, ShowItemDetailPopup);
			}
		}
		catch (Exception message)
		{
			Debug.LogWarning(message);
		}
	}

	public void StopItemTimeData()
	{
		if (_itemDic == null)
		{
			return;
		}
		// Cancels pending invokes on slots 1 and 2, the slots SetItemData fills; an empty
		// _dtItemList throws here without being caught.
		if (_itemDic.ContainsKey(_dtItemList[0].ID))
		{
			_periodIteSlot[1].GetComponent<MatePeriodItemSlot>().CancelInvoke();
		}
		else
		{
			_periodIteSlot[1].GetComponent<MatePeriodItemSlot>().CancelInvoke();
		}
		if (_itemDic.ContainsKey(_dtItemList[1].ID))
		{
			_periodIteSlot[2].GetComponent<MatePeriodItemSlot>().CancelInvoke();
		}
		else
		{
			_periodIteSlot[2].GetComponent<MatePeriodItemSlot>().CancelInvoke();
		}
	}

	public void BuffBoxSetData()
	{
		_mateRewardList.Clear();
		foreach (KeyValuePair<int, _Datatable.MateReward> item in Datatable.Inst.dtMateReward)
		{
			if (item.Value.Type == 2)
			{
				_mateRewardList.Add(item.Value);
			}
		}
		SetBuffData();
	}

	private void SetBuffData()
	{
		try
		{
			// Fills slots 0 to buffViewCount-1 with rewards in order. If either list is too short,
			// the loop stops at the throw and later slots keep their old data.
			for (int i = 0; i < buffViewCount; i++)
			{
				_periodIteSlot[i].GetComponent<MatePeriodItemSlot>().SetData(_mateRewardList[i], ShowBuffDetailPopup);
			}
		}
		catch (Exception message)
		{
			Debug.LogWarning(message);
		}
	}

	public void StopBuffTimeData()
	{
		for (int i = 0; i < buffViewCount; i++)
		{
			_periodIteSlot[i].GetComponent<MatePeriodItemSlot>().CancelInvoke();
		}
	}

	/// <summary>
	/// Shifts the buff carousel one step right. Each slot moves to its right neighbour's position,
	/// and the rightmost slot is recycled to the left end with the previous reward.
	/// </summary>
	private void TouchLeftButtonBuff()
	{
		if (_isAnimation)
		{
			return;
		}
		_isAnimation = true;
		int firstOffset = -2;
		// Working from left to right reads each neighbour's position before that neighbour gets
		// its own move.
		for (int i = 0; i < buffViewCount; i++)
		{
			int slot = MateImageListIndexChooser(_buffSlotListMiddleIndex, firstOffset + i);
			int neighbourSlot = MateImageListIndexChooser(_buffSlotListMiddleIndex, firstOffset + i + 1);
			if (i < buffViewCount - 1)
			{
				_periodIteSlot[slot].ChangePositionAnimation(0.2f, _periodIteSlot[neighbourSlot].transform.localPosition.x, _periodIteSlot[neighbourSlot].transform.localPosition.y, UIView.AnimationCurveOption.Linear);
			}
			else
			{
				// The far-right slot jumps with zero duration to the left edge marker. finishAni
				// runs 0.2 s after that jump completes, the same time the other slots take to
				// move, and then shifts are unblocked.
				_periodIteSlot[slot].ChangePositionAnimation(0f, FirstViewPositionObject.transform.localPosition.x, FirstViewPositionObject.transform.localPosition.y, UIView.AnimationCurveOption.Linear, delegate
				{
					Invoke("finishAni", 0.2f);
				});
			}
		}
		// Both middle indices step back and wrap to the last index, so with 5 slots a middle of 0
		// becomes 4.
		_buffSlotListMiddleIndex--;
		_buffListMiddleIndex--;
		if (_buffSlotListMiddleIndex < 0)
		{
			_buffSlotListMiddleIndex = _periodIteSlot.Count - 1;
		}
		if (_buffListMiddleIndex < 0)
		{
			_buffListMiddleIndex = _mateRewardList.Count - 1;
		}
		// The recycled slot now sits at offset -2. For example, the middle slot goes from 2 to 1,
		// so slotIndex is 5 - 1 = 4, the slot that just jumped; with 8 rewards and a list middle
		// of 1, it receives reward 7.
		int listIndex = MateListIndexChooser(_buffListMiddleIndex, firstOffset);
		int slotIndex = MateImageListIndexChooser(_buffSlotListMiddleIndex, firstOffset);
		_periodIteSlot[slotIndex].GetComponent<MatePeriodItemSlot>().SetData(_mateRewardList[listIndex], ShowBuffDetailPopup);
	}

	/// <summary>
	/// Same shift as TouchLeftButtonBuff, but fed from _dtItemList, with each table item paired
	/// with the owned copy when _itemDic has one.
	/// </summary>
	private void TouchLeftButtonItem()
	{
		if (_isAnimation)
		{
			return;
		}
		_isAnimation = true;
		int firstOffset = -2;
		for (int i = 0; i < buffViewCount; i++)
		{
			int slot = MateImageListIndexChooser(_buffSlotListMiddleIndex, firstOffset + i);
			int neighbourSlot = MateImageListIndexChooser(_buffSlotListMiddleIndex, firstOffset + i + 1);
			if (i < buffViewCount - 1)
			{
				_periodIteSlot[slot].ChangePositionAnimation(0.2f, _periodIteSlot[neighbourSlot].transform.localPosition.x, _periodIteSlot[neighbourSlot].transform.localPosition.y, UIView.AnimationCurveOption.Linear);
			}
			else
			{
				_periodIteSlot[slot].ChangePositionAnimation(0f, FirstViewPositionObject.transform.localPosition.x, FirstViewPositionObject.transform.localPosition.y, UIView.AnimationCurveOption.Linear, delegate
				{
					Invoke("finishAni", 0.2f);
				});
			}
		}
		_buffSlotListMiddleIndex--;
		_buffListMiddleIndex--;
		if (_buffSlotListMiddleIndex < 0)
		{
			_buffSlotListMiddleIndex = _periodIteSlot.Count - 1;
		}
		if (_buffListMiddleIndex < 0)
		{
			_buffListMiddleIndex = _dtItemList.Count - 1;
		}
		int listIndex = ItemListIndexChooser(_buffListMiddleIndex, firstOffset);
		int slotIndex = MateImageListIndexChooser(_buffSlotListMiddleIndex, firstOffset);
		// ItemListIndexChooser wraps any offset, so this works even when the item list holds fewer
		// entries than the view has slots.
		_periodIteSlot[slotIndex].GetComponent<MatePeriodItemSlot>().SetItemData(_dtItemList[listIndex], _itemDic.ContainsKey(_dtItemList[listIndex].ID) ? _itemDic[_dtItemList[listIndex].ID] : null, ShowItemDetailPopup);
	}

	/// <summary>
	/// Mirror of TouchLeftButtonBuff: slots move to their left neighbour's position, and the
	/// leftmost slot is recycled to the right end with the next reward.
	/// </summary>
	private void TouchRightButtonBuff()
	{
		if (_isAnimation)
		{
			return;
		}
		_isAnimation = true;
		int firstOffset = -2;
		// Working from right to left reads each neighbour's position before that neighbour is
		// moved.
		for (int i = buffViewCount - 1; i > -1; i--)
		{
			int slot = MateImageListIndexChooser(_buffSlotListMiddleIndex, firstOffset + i);
			int neighbourSlot = MateImageListIndexChooser(_buffSlotListMiddleIndex, firstOffset + i - 1);
			if (i > 0)
			{
				_periodIteSlot[slot].ChangePositionAnimation(0.2f, _periodIteSlot[neighbourSlot].transform.localPosition.x, _periodIteSlot[neighbourSlot].transform.localPosition.y, UIView.AnimationCurveOption.Linear);
			}
			else
			{
				// The far-left slot jumps at once to the right edge marker, and its completion
				// schedules finishAni.
				_periodIteSlot[slot].ChangePositionAnimation(0f, LastViewPositionObject.transform.localPosition.x, LastViewPositionObject.transform.localPosition.y, UIView.AnimationCurveOption.Linear, delegate
				{
					Invoke("finishAni", 0.2f);
				});
			}
		}
		_buffSlotListMiddleIndex++;
		_buffListMiddleIndex++;
		if (_buffSlotListMiddleIndex > _periodIteSlot.Count - 1)
		{
			_buffSlotListMiddleIndex = 0;
		}
		if (_buffListMiddleIndex > _mateRewardList.Count - 1)
		{
			_buffListMiddleIndex = 0;
		}
		// An offset of -2 + 4 = +2 addresses the right end. For example, the middle slot goes from
		// 2 to 3, so slotIndex is 5, wrapped to 0, the slot that just jumped.
		int lastViewIndex = 4;
		int listIndex = MateListIndexChooser(_buffListMiddleIndex, firstOffset + lastViewIndex);
		int slotIndex = MateImageListIndexChooser(_buffSlotListMiddleIndex, firstOffset + lastViewIndex);
		_periodIteSlot[slotIndex].GetComponent<MatePeriodItemSlot>().SetData(_mateRewardList[listIndex], ShowBuffDetailPopup);
	}

	/// <summary>
	/// Item version of TouchRightButtonBuff, wrapping against _dtItemList.
	/// </summary>
	private void TouchRightButtonItem()
	{
		if (_isAnimation)
		{
			return;
		}
		_isAnimation = true;
		int firstOffset = -2;
		for (int i = buffViewCount - 1; i > -1; i--)
		{
			int slot = MateImageListIndexChooser(_buffSlotListMiddleIndex, firstOffset + i);
			int neighbourSlot = MateImageListIndexChooser(_buffSlotListMiddleIndex, firstOffset + i - 1);
			if (i > 0)
			{
				_periodIteSlot[slot].ChangePositionAnimation(0.2f, _periodIteSlot[neighbourSlot].transform.localPosition.x, _periodIteSlot[neighbourSlot].transform.localPosition.y, UIView.AnimationCurveOption.Linear);
			}
			else
			{
				_periodIteSlot[slot].ChangePositionAnimation(0f, LastViewPositionObject.transform.localPosition.x, LastViewPositionObject.transform.localPosition.y, UIView.AnimationCurveOption.Linear, delegate
				{
					Invoke("finishAni", 0.2f);
				});
			}
		}
		_buffSlotListMiddleIndex++;
		_buffListMiddleIndex++;
		if (_buffSlotListMiddleIndex > _periodIteSlot.Count - 1)
		{
			_buffSlotListMiddleIndex = 0;
		}
		if (_buffListMiddleIndex > _dtItemList.Count - 1)
		{
			_buffListMiddleIndex = 0;
		}
		int lastViewIndex = 4;
		int listIndex = ItemListIndexChooser(_buffListMiddleIndex, firstOffset + lastViewIndex);
		int slotIndex = MateImageListIndexChooser(_buffSlotListMiddleIndex, firstOffset + lastViewIndex);
		_periodIteSlot[slotIndex].GetComponent<MatePeriodItemSlot>().SetItemData(_dtItemList[listIndex], _itemDic.ContainsKey(_dtItemList[listIndex].ID) ? _itemDic[_dtItemList[listIndex].ID] : null, ShowItemDetailPopup);
	}

	/// <summary>
	/// Wraps a slot index once in either direction: with 5 slots, (0, -2) gives 3 and (4, +2) gives
	/// 1. Offsets larger than the slot count are not fully wrapped.
	/// </summary>
	private int MateImageListIndexChooser(int index, int value)
	{
		int num = index;
		num += value;
		if (num < 0)
		{
			num = _periodIteSlot.Count + num;
		}
		else if (num > _periodIteSlot.Count - 1)
		{
			num = num - (_periodIteSlot.Count - 1) - 1;
		}
		return num;
	}

	/// <summary>
	/// Same single wrap against the reward count, so results stay in range only with at least 2
	/// rewards, the largest offset size used.
	/// </summary>
	private int MateListIndexChooser(int index, int value)
	{
		int num = index;
		num += value;
		if (num < 0)
		{
			num = _mateRewardList.Count + num;
		}
		else if (num > _mateRewardList.Count - 1)
		{
			num = num - (_mateRewardList.Count - 1) - 1;
		}
		return num;
	}

	/// <summary>
	/// The double modulo keeps the result in [0, count) for any offset: index 1, offset -2 and
	/// count 4 give (-1 % 4 + 4) % 4 = 3. An empty list makes count 0 and throws
	/// DivideByZeroException.
	/// </summary>
	private int ItemListIndexChooser(int index, int value)
	{
		int count = _dtItemList.Count;
		return ((index + value) % count + count) % count;
	}

	/// <summary>
	/// Reached only through Invoke by name, so renaming it would silently stop _isAnimation from
	/// clearing.
	/// </summary>
	private void finishAni()
	{
		_isAnimation = false;
	}
}
