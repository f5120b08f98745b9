/*
 * Lists what a chosen pack can give. ShowPopup activates and animates the popup, routes the back
 * button to ClickPopup and stores the pack, then CustomInit resets the scroll view, fills the
 * title and description, builds the filtered list of summon rows and adds one index per row. The
 * scroll view passes each index to MakeItem, which builds a cell from _packSummonList, so the list
 * must be built before SetData runs. ClickPopup restores the default back button and clears the
 * cells before hiding.
 */
using System.Collections.Generic;
using UnityEngine;




// 어떤 아이템팩 혹은 용병팩 혹은,클래스팩 을 선택했을때 나오는 팝업
public class PackListPopup : MonoSingle<PackListPopup>
{
	/// <summary>
	/// Values match the PackType column of the summon table, and rows with any other value are
	/// skipped.
	/// </summary>
	private enum PackType
	{
		Servant = 1,
		Item,
		Class,
	}	
	public VScrollView scrollView;
	public GameObject itemPrefab;

	public STText packTitleText;
	public STText packDescText;
	
	private _Datatable.PvPPack _pvpPack; // 이팩의 데이터
	private List<_Datatable.PvPPackSummon> _packSummonList = new List<_Datatable.PvPPackSummon>(); // 이팩의 데이터로 추렴한 팩리스트

	
	protected override void Awake()
	{
		base.Awake();
		// Starts hidden; ShowPopup activates it again.
		gameObject.SetActive(false);
	}
	
	public void ShowPopup(_Datatable.PvPPack pvpPack)
	{
		gameObject.SetActive(true);
		AnimationEffect.PopupShowAnimation( gameObject);
		
		// While the popup is open, the device back button closes it through ClickPopup.
		SceneManager.Inst.SetBackButtonDelegate( () => { ClickPopup(); });
		_pvpPack = pvpPack;
		CustomInit();
	}

	public void CustomInit()
	{
		scrollView.Init();
		// The cell delegate is assigned before SetData adds indices, so it is in place whenever
		// the scroll view asks for a cell.
		scrollView.makeCellDelegate = MakeItem;	
		SetPackDesc();
		SetPackTitle();
		// Pack 격리
		MakePackListItem();
		// Data Init
		SetData();
	}
	

	
	
	public void SetData()
	{
		for( int i = 0; i < _packSummonList.Count; ++i)
		{
			scrollView.AddItem(i);
		}
	}
	
	
	
	public void MakePackListItem()
	{
		// Cleared on every build, so reopening the popup with another pack does not append to the
		// previous contents.
		_packSummonList.Clear();
		// Each filter string decides which rows of its kind are kept. "No" excludes that kind,
		// "All" takes every row of that kind, and any other value keeps only rows whose Filter is
		// exactly equal. Kept rows follow table enumeration order.
		string packFilterClass = Datatable.Inst.dtPvPPack[_pvpPack.ID].PackFilterClass;
		string packFilterServant = Datatable.Inst.dtPvPPack[_pvpPack.ID].PackFilterServant;
		string packFilterItem = Datatable.Inst.dtPvPPack[_pvpPack.ID].PackFilterItem;
		
		
		foreach(KeyValuePair<int, _Datatable.PvPPackSummon> pvpPackSummon in Datatable.Inst.dtPvPPackSummon)
		{
			// 모든종류 넣기
			switch((PackType)pvpPackSummon.Value.PackType)
			{
			case PackType.Servant:
				{
					if( "No" == packFilterServant)
					{
						// 해당 없음.
					}
					else if( "All" == packFilterServant)
					{
						_packSummonList.Add(pvpPackSummon.Value);
					}
					else if(pvpPackSummon.Value.Filter == packFilterServant)
					{
						_packSummonList.Add(pvpPackSummon.Value);
					}
				}
				break;
			case PackType.Item:
				{
					if( "No" == packFilterItem)
					{
						// 해당 없음.
					}
					else if( "All" == packFilterItem)
					{
						_packSummonList.Add(pvpPackSummon.Value);
					}
					else if(pvpPackSummon.Value.Filter == packFilterItem)
					{
						_packSummonList.Add(pvpPackSummon.Value);
					}
				}
				break;
			case PackType.Class:
				{
					if( "No" == packFilterClass)
					{
						// 해당 없음.
					}
					else if( "All" == packFilterClass)
					{
						_packSummonList.Add(pvpPackSummon.Value);
					}
					else if(pvpPackSummon.Value.Filter == packFilterClass)
					{
						_packSummonList.Add(pvpPackSummon.Value);
					}
				}
				break;
			default:
				break;
			}
		}
	}
	
	public void SetPackDesc()
	{
		packDescText.text = Datatable.Inst.dtPvPPack[_pvpPack.ID].Desc;
	}
	
	public void SetPackTitle()
	{
		if( null != packTitleText)
		{
			packTitleText.text = Datatable.Inst.dtPvPPack[_pvpPack.ID].Name;
		}
	}
	
	public GameObject MakeItem(int index)
	{
		// index is a position in _packSummonList, the same value SetData passed to AddItem.
		GameObject packListItem = Instantiate(itemPrefab) as GameObject;
		PackListItem item = packListItem.GetComponent<PackListItem>();
		
		item.SetData(_packSummonList[index]);
		
		return packListItem;
	}
	
	
	public void ClickPopup()
	{
		SceneManager.Inst.SetDefaultBackbuttonDelegate();
		// When the popup is already inactive, only the back button is reset.
		if( gameObject.activeSelf)
		{
			scrollView.RemovePanelChild();
			AnimationEffect.PopupHideAnimation( gameObject);	
		}	
	}
}
