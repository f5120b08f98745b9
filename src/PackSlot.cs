/*
 * One pack-shop slot. SetData stores the shop row and two optional callbacks, then fills the
 * price, name and thumbnail; SetGraySlot and SetEmptySlot instead turn the slot into a filler.
 * Tapping the slot hands the row to the summon-list callback. TouchSummon asks for confirmation,
 * checks the price and the class cap, and calls the server summon. On success it runs the reward
 * callback; otherwise it shows the server error text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

//! 가차 보상을 나타내는 슬롯
public class PackSlot : MonoBehaviour 
{
	public STText priceText;
	public STButton showSummonListPopup;
	
	public Image packThumnail;
	public Image priceIcon;
	
	public STText packNameText;
	
	private _Datatable.PvPPackShop _pvppackShop; // 해당슬롯에 필요한 팩 데이터
	private Action _rewardAction; // 가차후 행동 (현재 혹은 파티장에서 존재함.)
	private Action<_Datatable.PvPPackShop> _showSummonListAction; // 지금 PackShopDialog.cs에존재함.보상창 확인 액션 
	
	public void SetData(_Datatable.PvPPackShop pvppackShop , Action<_Datatable.PvPPackShop> showSummonList= null , Action rewardAction = null)
	{
		gameObject.SetActive(true);
		_pvppackShop = pvppackShop;
		_rewardAction = rewardAction;
		_showSummonListAction = showSummonList;
		
		priceText.text = _pvppackShop.PriceValue.ToString();
		// Undoes the gray tint that SetGraySlot puts on the background image.
		GetComponent<Image>().color = Color.white;
		
		packNameText.text = Datatable.Inst.dtPvPPack[pvppackShop.PackID].Name;
		
		// The sprite arrives through a callback, so the thumbnail can change after SetData has
		// returned.
		SETool.LoadSprite(Datatable.Inst.dtPvPPack[_pvppackShop.PackID].PackImage, (Sprite sprite) => 
		                  {
			packThumnail.sprite = sprite;	
		});
	}
	
	public void SetGraySlot()
	{
		// 예 : 가차팩이 일이 남는 경우.
		priceIcon.gameObject.SetActive(false);
		packThumnail.gameObject.SetActive(false);
		priceText.gameObject.SetActive(false);
		showSummonListPopup.interactable = false;
		GetComponent<Image>().color = Color.gray;
	}
	
	public void SetEmptySlot()
	{
		CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
		// The object stays active, so it keeps its place in any layout while being invisible and
		// ignoring touches.
		canvasGroup.alpha = 0f;
		canvasGroup.blocksRaycasts = false;    
		canvasGroup.interactable = false;   
	}

	// 가차슬롯 눌럿을때
	public void ShowSummonListPopup()
	{
		// #! 슬롯을 눌럿을때 행동
		_showSummonListAction.Invoke(_pvppackShop);
	}
		
	// 가차를 한번 눌렀을때 각각의 팩별 팝업 출력
	public void TouchSummon()
	{
		// 이팩을 소환하시겠습니까? 가격 얼마
		SSAlertView.ShowConfirmCancelAlertView(LSUIHandler.Inst.StringBuilderAppendFormat(DatatableManager.GetUIText(UIText.PVPPACK_SUMMON), _pvppackShop.PriceValue, Datatable.Inst.dtPvPPack[_pvppackShop.PackID].Name),
		                                       (UIAlertView alertview) => 
		                                       {
			// Runs only after the player confirms. An unknown PriceType string maps to None and
			// fails the check.
			if( DarkBravatiaHelper.PriceCheck(DarkBravatiaHelper.GetPriceType(_pvppackShop.PriceType), _pvppackShop.PriceValue))
			{
				// For shop rows of Type 3, the summon is refused before any server call once the
				// count of m_AlterSidianClasses equals AlterClassMaxCount.
				if( _pvppackShop.Type == 3 && LSHandler.Inst.user.AlterClassMaxCount ==  LSHandler.m_MyPVPData.m_AlterSidianClasses.Count) 
				{
					SSAlertView.ShowConfirmAlertView(UIText.ALTERSIDIAN_CLASS_MAX_SUMMON_INVALID);
					return;
				}
				
				// The loading view is shown before the request, and it is hidden first thing in
				// the callback whatever the result.
				SceneManager.Inst.ShowLoadingView(0.3f);
				LSHandler.Inst.doAlterSidianPackSummon(_pvppackShop.ID, (obj) => 
				                                       {
					SceneManager.Inst.HideLoadingView();
					// A null result means success, and the reward callback runs only if one was
					// given. Any other result is turned into server error text through its string
					// form.
					if( null == obj)
					{					
						if( null != _rewardAction)
						{
							_rewardAction.Invoke();
						}
					}
					else
					{
						SSAlertView.ShowConfirmAlertView( DatatableManager.GetServerErrorText(obj.ToString()), null);
					}
				});
			}
			else
			{
				SSAlertView.ShowConfirmAlertView(DatatableManager.GetUIText(UIText.DARKLUSSID_DARKCRYSTAL_NOT_ENOUGH), null);	
			}			
		}, null);
		
	}
}
