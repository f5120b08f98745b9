/*
 * Fills a crafting-recipe table cell from data-table lookups and the player's current item counts,
 * and handles its make and instant-craft buttons. SetData caches the outcome id and count and
 * three material ids and counts, refreshes thumbnails and labels, prices the instant craft and
 * then picks which button shows; UpdateData reruns it when a listed item changes. Both craft paths
 * check the outcome item cap, may ask for confirmation, show a loading view while the produce
 * request runs, and on a null result notify the owner through the matching delegate; a non-null
 * result is shown as an alert message.
 */
using UnityEngine;

public class UITableViewRecipeCell : UITableViewCell
{
	public delegate void TouchRecipeMakeButtonDelegateMethod(UITableViewRecipeCell cell);
	public delegate void TouchInstantCraftButtonDelegateMethod(UITableViewRecipeCell cell);
	public UILabel outcomeItemNameLabel;
	public ItemThumbnail outcomeItem;
	public UIImageLabel outcomeItemCountImageLabel;
	public ItemThumbnail materialItem0;
	public UIImageLabel materialItemCountImageLabel0;
	public ItemThumbnail materialItem1;
	public UIImageLabel materialItemCountImageLabel1;
	public ItemThumbnail materialItem2;
	public UIImageLabel materialItemCountImageLabel2;
	public UIButton recipeMakeButton;
	public UIButton recipeImmediateMakeButton;
	public UIImageLabel usePriceImageLabel;
	public UIImageView usePriceIconImageView;
	[HideInInspector]
	public DetailPopupView itemDetailPopupView;
	public TouchRecipeMakeButtonDelegateMethod touchRecipeMakeButtonDelegate = null;
	public TouchInstantCraftButtonDelegateMethod touchInstantCraftButtonDelegateMethod = null;

	/// <summary>
	/// Slot 0 holds the outcome item and slots 1 to 3 the three materials; an id of 0 marks an
	/// empty material slot, which display and pricing skip.
	/// </summary>
	private int[]	_itemId	= new int[4] {0,0,0,0};
	private int[]	_itemCount = new int[4] {0,0,0,0};
	/// <summary>
	/// Material count colours: red when the player holds fewer than required, dark brown otherwise.
	/// </summary>
	private Color	_redColor 	= new Color(1.0f, 0.0f, 0.0f);
	private Color	_brownColor = new Color (48.0f / 255.0f, 24.0f / 255.0f, 14.0f / 255.0f);
	private int		_recipeId;

	/// <summary>
	/// 셀 이벤트 세팅 초기화 
	/// </summary>
	protected override void Awake ()
	{
		base.Awake ();
		// Only the Disabled-state title is set here, and the button is disabled whenever materials
		// are short.
		recipeMakeButton.SetTitle (UIControl.UIControlState.Disabled, DatatableManager.GetUIText (UIText.ATELIER_MAKE));
	}

	/// <summary>
	/// 셀 텍스트와 텍스쳐(스프라이트) 초기화.
	/// </summary>
	/// <param name="recipeId">Recipe id.</param>
	public void SetData (int recipeId)
	{
		// The recipe id is kept so UpdateData and the craft handlers can reload or produce the
		// same recipe later.
		_recipeId = recipeId;

		_itemId[0] = DatatableManager.GetRecipeOutcomeItemID(_recipeId);
		_itemCount[0] = DatatableManager.GetRecipeOutcomeItemCount(_recipeId);
		_itemId[1] = DatatableManager.GetRecipeMaterialItem_0_ID(_recipeId);
		_itemCount[1] = DatatableManager.GetRecipeMaterialItem_0_Count(_recipeId);
		_itemId[2] = DatatableManager.GetRecipeMaterialItem_1_ID(_recipeId);
		_itemCount[2] = DatatableManager.GetRecipeMaterialItem_1_Count(_recipeId);
		_itemId[3] = DatatableManager.GetRecipeMaterialItem_2_ID(_recipeId);
		_itemCount[3] = DatatableManager.GetRecipeMaterialItem_2_Count(_recipeId);

		outcomeItem.SetData (_itemId[0]);
		outcomeItem.touchButtonDelegate = touchedItemThumbnailButton;
		// The outcome label shows how many the player already owns, not how many the recipe
		// yields.
		outcomeItemCountImageLabel.text = LSHandler.Inst.GetItemCount(_itemId[0]).ToString();
		outcomeItemNameLabel.text = DatatableManager.GetItemName(_itemId[0]);
		ItemCountMaxFontColor(_itemId[0], outcomeItemCountImageLabel);

		SetMaterialData(_itemId[1], _itemCount[1], materialItem0, materialItemCountImageLabel0);
		SetMaterialData(_itemId[2], _itemCount[2], materialItem1, materialItemCountImageLabel1);
		SetMaterialData(_itemId[3], _itemCount[3], materialItem2, materialItemCountImageLabel2);

		// Instant-craft type 1 prices in crystal and 2 in gold; any other value leaves the price
		// icon and label as they were.
		if (DatatableManager.GetRecipeInstantCraft(_recipeId) == 1) {	// 크리스탈
			usePriceIconImageView.SetTk2dImage ("crystal_buttonicon");
			usePriceImageLabel.text = CalcUseCrystalInstantCraft().ToString();
		} else  if (DatatableManager.GetRecipeInstantCraft(_recipeId) == 2) {		// 골드
			usePriceIconImageView.SetTk2dImage ("gold_buttonicon");
			usePriceImageLabel.text = CalcUseGoldInstantCraft().ToString();
		}
		SetMakeButtonState ();
	}

	/// <summary>
	/// Refreshes the cell only when the changed item is the outcome or a material; the loop stops
	/// at the first match so SetData runs at most once.
	/// </summary>
	public void UpdateData (int idItem)
	{
		for (int i = 0; i < _itemId.Length; i++) {
			if (_itemId[i] == idItem) {
				SetData (_recipeId);
				break;
			}
		}
	}

	private void ItemCountMaxFontColor (int idItem, UIImageLabel itemCountLabel)
	{
		// Owned counts at or above the global item cap turn red.
		if (LSHandler.Inst.GetItemCount(idItem) >= GameSetting.Inst.ItemMaxCount ) {
			itemCountLabel.fontColor = Color.red;
		} else {
			itemCountLabel.fontColor = Color.white;
		}
	}

	void SetMakeButtonState ()
	{
		// When every material requirement is met only the regular make button shows, enabled.
		if (LSHandler.Inst.GetItemCount (_itemId [1]) >= _itemCount [1] && LSHandler.Inst.GetItemCount (_itemId [2]) >= _itemCount [2] && LSHandler.Inst.GetItemCount (_itemId [3]) >= _itemCount [3]) {
			recipeImmediateMakeButton.gameObject.SetActive (false);
			recipeMakeButton.gameObject.SetActive (true);
			recipeMakeButton.isDisabled = false;
		} else {
			recipeMakeButton.isDisabled = true;
			// When materials are short, a recipe with an instant-craft type above 0 swaps in the
			// instant button; otherwise the make button stays visible but disabled.
			recipeMakeButton.gameObject.SetActive (!(DatatableManager.GetRecipeInstantCraft (_recipeId) > 0));
			recipeImmediateMakeButton.gameObject.SetActive (DatatableManager.GetRecipeInstantCraft (_recipeId) > 0);
		}
	}

	void SetMaterialData (int itemId, int itemCount, ItemThumbnail materialItem, UIImageLabel materialItemCountImageLabel)
	{
		if (itemId != 0) {
			materialItem.SetData (itemId); 
			materialItem.touchButtonDelegate = touchedItemThumbnailButton;
			// A required count of 0 blanks the count text and disables the thumbnail button,
			// though the item image is still set.
			if ( itemCount > 0 ) {
				materialItemCountImageLabel.text = string.Format ("{0}/{1}", LSHandler.Inst.GetItemCount (itemId), itemCount);
				materialItem.itemButton.isDisabled = false;
			} else {
				materialItemCountImageLabel.text = string.Empty;
				materialItem.itemButton.isDisabled = true;
			}
			materialItemCountImageLabel.fontColor = (LSHandler.Inst.GetItemCount(itemId) < itemCount) ? _redColor : _brownColor;
		} else {
			// Empty slot: the count text, touch handler, texture and frame are reset so values
			// from an earlier SetData call do not remain.
			materialItemCountImageLabel.text = string.Empty;
			materialItem.touchButtonDelegate = null;
			materialItem.itemButton.isDisabled = true;
			materialItem.itemButton.SetTexture (UIControl.UIControlState.Normal, null);
			materialItem.itemFrameImage.SetTk2dImage ("frame_material");
		}
	}

	private void touchedItemThumbnailButton (UIButton button)
	{
		// Opens the detail popup with the touched button's marker; itemDetailPopupView is hidden
		// from the inspector and not assigned in this class.
		itemDetailPopupView.Show(button.marker, false);
	}

	void touchedRecipeMakeButton (UIButton button)
	{
		// Crafting is refused before any confirmation when the owned outcome count is already at
		// the overflow cap.
		if (ItemOverFlow (_recipeId))
			return;

		// A MakePopupType above 0 asks for confirmation first, and MakeRecipe then runs only from
		// the confirm callback.
		if (Datatable.Inst.dtRecipe[_recipeId].MakePopupType > 0) {		// 제조팝업 체크
			SSAlertView.ShowConfirmCancelAlertView( UIText.ATELIER_MAKE_POPUP,(alertView)=>{
				MakeRecipe();
				},null);
		} else {
			MakeRecipe ();
		}
	}

	private void MakeRecipe ()
	{
		SceneManager.Inst.ShowLoadingView ();
		LSHandler.Inst.doProduce (_recipeId, TutorialManager.isProgress, (doProduceResult) => {
			SceneManager.Inst.HideLoadingView ();
			// The button state is refreshed after every produce attempt, success or failure, so it
			// matches the counts after the request.
			SetMakeButtonState();
			// A null result means success; otherwise the result is cast to a string and shown as
			// an alert message.
			if (doProduceResult == null)
			{
				if (touchRecipeMakeButtonDelegate != null)
				{
					touchRecipeMakeButtonDelegate(this);
				}
			}
			else
			{
				SSAlertView.ShowConfirmAlertView(((string)doProduceResult)
				                               , null );
			}
		});
	}


	/// <summary>
	/// 섬광 제조 버튼 누름...
	/// </summary>
	/// <param name="button">Button.</param>
	private void TouchInstantCraftRecipeMakeButton (UIButton button)
	{
		if (DatatableManager.GetRecipeInstantCraft (_recipeId) == 1) {		// 크리스탈
			// The price is computed once and used both for the balance check and in the
			// confirmation text, so both show the same amount.
			int calcPrice = CalcUseCrystalInstantCraft ();

			if (ItemOverFlow (_recipeId))
				return;

			if ( LSHandler.Inst.user.iCrystal >= calcPrice){

				SSAlertView.ShowConfirmCancelAlertView(LSUIHandler.Inst.StringBuilderAppendFormat(UIText.ATELIER_INSTANT_MAKE_MESSAGE_CRYSTAL, calcPrice),(alertView)=>
				{
					SceneManager.Inst.ShowLoadingView ();
					LSHandler.Inst.doProduce(_recipeId, TutorialManager.isProgress,(doProduceResult)=>
					{									
						SceneManager.Inst.HideLoadingView();
						if (doProduceResult == null)
						{
							touchInstantCraftButtonDelegateMethod(this);
						}
						else
						{
							SSAlertView.ShowConfirmAlertView(((string)doProduceResult));
						}
					});					
				},null);
			}else {
				// With too few crystals, confirming this alert loads the CrystalCharge scene,
				// whereas the gold branch only shows a notice.
				SSAlertView.ShowConfirmCancelAlertView(UIText.SHOP_ALERT_NOTENOUGHCRYSTAL,(alertView)=>
				{
					SceneManager.Inst.LoadSceneAsync("CrystalCharge");
				},null);
			}
		} else if (DatatableManager.GetRecipeInstantCraft (_recipeId) == 2) {		// 골드
			int calcPrice = CalcUseGoldInstantCraft ();

			if (ItemOverFlow (_recipeId))
				return;

			if ( LSHandler.Inst.user.iGold >= calcPrice ){
				SSAlertView.ShowConfirmCancelAlertView(LSUIHandler.Inst.StringBuilderAppendFormat(UIText.ATELIER_INSTANT_MAKE_MESSAGE_GOLD, calcPrice),(alertView)=>
				{
					SceneManager.Inst.ShowLoadingView ();
					LSHandler.Inst.doProduce(_recipeId, TutorialManager.isProgress,(doProduceResult)=>
					{									
						SceneManager.Inst.HideLoadingView();
						if (doProduceResult == null)
						{

							touchInstantCraftButtonDelegateMethod(this);
						}
						else
						{
							SSAlertView.ShowConfirmAlertView(((string)doProduceResult));
						}
					});	
				},null);
			}else {
				SSAlertView.ShowConfirmAlertView(UIText.SHOP_ALERT_NOTENOUGHGOLD);
			}
		}
	}

	private bool ItemOverFlow(int _recipeId)
	{
		// Returns true and shows the overflow alert when the owned outcome count reaches the
		// overflow cap; false lets crafting proceed.
		if (LSHandler.Inst.GetItemCount(_itemId[0]) >= GameSetting.Inst.ItemMaxCountOverflow ) {
			SSAlertView.ShowConfirmAlertView(UIText.SHOP_PAYMENTWALL_BUY_ITEMOVERFLOW);
			return true;
		}

		return false;
	}

	private int CalcUseCrystalInstantCraft ()
	{
		int calcPrice = 0;
		// Only missing materials are charged: each non-empty slot adds max(required minus owned,
		// 0) times the item's crystal price, e.g. need 5, own 2, price 10 adds 30, while owning 7
		// adds 0.
		for (int i = 1; i < 4; i++) {
			if (_itemId [i] != 0)
				calcPrice += (Mathf.Max (_itemCount [i] - LSHandler.Inst.GetItemCount (_itemId [i]), 0)) * DatatableManager.GetItemPriceCrystal (_itemId [i]);
		}
		return calcPrice;
	}

	private int CalcUseGoldInstantCraft ()
	{
		int calcPrice = 0;
		// Same shortfall formula as the crystal price, using each material's gold price instead.
		for (int i = 1; i < 4; i++) {
			if (_itemId [i] != 0)
				calcPrice += (Mathf.Max (_itemCount [i] - LSHandler.Inst.GetItemCount (_itemId [i]), 0)) * DatatableManager.GetItemPriceGold (_itemId [i]);
		}
		return calcPrice;
	}
}
