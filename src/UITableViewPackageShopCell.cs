/*
 * Renders one package-shop list row in two modes: limited packages, which are one-time and may
 * show a completed state, and special packages, which are always buyable and carry an optional
 * recommend badge. Both load the thumbnail, name and subtitle from the package-shop table and show
 * the localized price. Rows are table cells that can be reused, so each setter resets the
 * visibility of the one-time label and the badge. Tapping detail passes the cell itself to
 * touchDetailButtonDelegate, and GetPackageId tells the handler which package was chosen.
 */
using UnityEngine;

public class UITableViewPackageShopCell : UITableViewCell {
	
	/// <summary>
	/// The handler receives the cell so it can read GetPackageId.
	/// </summary>
	public delegate void TouchDetailButtonDelegate(UITableViewPackageShopCell cell);

	private enum PackageType
	{
		Limited,
		Special,
	}

	private struct RecommendIconName
	{
		public const string None = "";
		public const string New = "icon_new";
		public const string Best = "icon_best";
		public const string Like = "icon_like";
	}
	/// <summary>
	/// Values match the table's Recommend column, so 0 to 3 map to None, New, Best and Like.
	/// </summary>
	private enum RecommendType
	{
		None = 0,
		New,
		Best,
		Like,
	}


	[SerializeField]
	private UIImageView packageImageView;

	[SerializeField]
	private UILabel packageTitleLabel;

	[SerializeField]
	private UILabel packageSubTitle;

	[SerializeField]
	private UILabel oneTimePurchaseDesc;

	[SerializeField]
	private UIImageView recommendIcon;

	[SerializeField]
	private UIButton showDetailButton;

	[SerializeField]
	private UILabel priceLabel;



	private PackageType _packageType;
	private RecommendType _recommendType;
	private int _packageId;
	public TouchDetailButtonDelegate touchDetailButtonDelegate = null;


	public void LimitedPackageSetData(int packageId)
	{
		_packageId = packageId;
		//패키지타입 렌더
		_packageType = PackageType.Limited;

		//패키지팅네일
		ResourceManager.Inst.LoadTexture(Datatable.Inst.dtPackageShop[_packageId].GoodsThumb, delegate(Texture obj) {
			packageImageView.image = obj;
		});

		//패키지제목
		packageTitleLabel.text = Datatable.Inst.dtPackageShop[_packageId].Name;

		//패키지서브타이틀
		packageSubTitle.text = Datatable.Inst.dtPackageShop[_packageId].Desc_0;

		// A limited package with a "packageShop_" flag for its id disables the detail button and
		// shows the completed text instead of a price.
		if(LSHandler.Inst.flags.ContainsKey("packageShop_" + _packageId) == true)
		{
			showDetailButton.isDisabled = true;
			priceLabel.text = DatatableManager.GetUIText(UIText.PACKAGESHOP_PURCHASE_COMPLETE);
		}
		else
		{
			string format = ShopUtil.GetPriceString(Datatable.Inst.dtPackageShop[_packageId].IAPID);
			priceLabel.text = format;
			showDetailButton.isDisabled = false;
			// The marker holds the package id, not the IAPID.
			showDetailButton.marker = _packageId;
		}
		oneTimePurchaseDesc.gameObject.SetActive(true);

		// Limited rows never show the badge, which also hides one left over from a reused special
		// row.
		recommendIcon.gameObject.SetActive(false);
	}

	public void SpecialPackageSetData(int packageId)
	{
		_packageId = packageId;
		//패키지타입 렌더
		_packageType = PackageType.Special;

		//패키지팅네일
		ResourceManager.Inst.LoadTexture(Datatable.Inst.dtPackageShop[_packageId].GoodsThumb, delegate(Texture obj) {
			packageImageView.image = obj;
		});

		//패키지제목
		packageTitleLabel.text = Datatable.Inst.dtPackageShop[_packageId].Name;

		//패키지서브타이틀
		packageSubTitle.text = Datatable.Inst.dtPackageShop[_packageId].Desc_0;

		// Special rows skip the purchase-flag check, so they always show a price and an enabled
		// button.
		string format = ShopUtil.GetPriceString(Datatable.Inst.dtPackageShop[_packageId].IAPID);
		priceLabel.text = format;
		showDetailButton.isDisabled = false;
		oneTimePurchaseDesc.gameObject.SetActive(false);

		//추천아이콘을 세팅합니다.
		_recommendType = (RecommendType)Datatable.Inst.dtPackageShop[_packageId].Recommend;

		// With no matching case, the badge keeps the state a reused cell had before.
		switch(_recommendType)
		{
		case RecommendType.None:
			recommendIcon.gameObject.SetActive(false);
			break;
		case RecommendType.New:
			recommendIcon.gameObject.SetActive(true);
			recommendIcon.SetTk2dImage(RecommendIconName.New, null);
			break;
		case RecommendType.Best:
			recommendIcon.gameObject.SetActive(true);
			recommendIcon.SetTk2dImage(RecommendIconName.Best, null);
			break;
		case RecommendType.Like:
			recommendIcon.gameObject.SetActive(true);
			recommendIcon.SetTk2dImage(RecommendIconName.Like, null);
			break;
		}
	}

	public int GetPackageId()
	{
		return _packageId;
	}

	void TouchDetailButton()
	{
		if(touchDetailButtonDelegate != null)
		{
			touchDetailButtonDelegate(this);
		}
	}
}
