/*
 * Shows one servant-shop product and, for free products, a cooldown countdown. setData stores the
 * shop row and the optional first-price row and loads the backgrounds and middle image, taking
 * first-price images when that row is present. It also sets the servant thumbnails, the new and
 * sale marks and the info button. For free products it reads the group's flag time and compares
 * the elapsed client time with the cooldown. It then either shows the free middle image or starts
 * TimeUpdate, which re-runs every 0.2 seconds until the cooldown ends.
 */
using UnityEngine;
using System;

public class UITableViewServantShopCell : UITableViewCell
{
	[SerializeField]
	UIImageView backImage;

	[SerializeField]
	UIImageView backLeftImage;

	[SerializeField]
	UIImageView backRightImage;

	[SerializeField]
	UIImageView middleImage;

	[SerializeField]
	UIImageView servantLeftImage;

	[SerializeField]
	UIImageView servantRightImage;

	[SerializeField]
	UILabel descLabel;

	[SerializeField]
	UnityEngine.GameObject newImage;

	[SerializeField]
	UnityEngine.GameObject saleImage;

	[SerializeField]
	ServantFreeRecallToolTip m_ToolTip = null;

	[SerializeField]
	UIButton m_InfomationButton = null;

	ServantShopLogic m_Logic = null;
	
	_Datatable.ServantShop m_ServantShopData = null;
	
	_Datatable.ServantShop1stPrice m_1stPriceData = null;

	protected new void Awake()
	{
		base.Awake();
		middleImage.isUsingOriginalImageSize = false;
	}
	
	public void setData(ServantShopLogic _logic, _Datatable.ServantShop shop, _Datatable.ServantShop1stPrice firstPrice)
	{
		m_ServantShopData = shop;
		m_1stPriceData = firstPrice;

		m_Logic = _logic;

		m_ToolTip.gameObject.SetActive(GameExtend.IsFreeServant(m_ServantShopData));

		string backImgName = (firstPrice != null ? firstPrice.BackImage : shop.BackImage);
		ResourceManager.Inst.LoadTexture(backImgName, (texture) => {
			backImage.image = texture;
		});

		// The side image name inserts "2" before the last dot, e.g. "bg_a.png" becomes
		// "bg_a2.png"; both side views share that texture.
		string backImgLeftName = backImgName.Insert(backImgName.LastIndexOf("."), "2");
		ResourceManager.Inst.LoadTexture(backImgLeftName, (texture) => {
			backLeftImage.image = texture;
			backRightImage.image = texture;
		});

		ResourceManager.Inst.LoadTexture((firstPrice != null ? firstPrice.MiddleImage : shop.MiddleImage), (texture) => {
			middleImage.image = texture;
		});

		if(m_InfomationButton != null) {
			m_InfomationButton.gameObject.SetActive(shop.IsInfo != 0);
		}

		SetServant(servantLeftImage, shop.ServantThumb_Left);
		SetServant(servantRightImage, shop.ServantThumb_Right);

		descLabel.text = shop.ProductDesc;

		// Mark 1 shows the new badge, 2 shows the sale badge, and any other value shows neither.
		newImage.SetActive(shop.Mark == 1);
		saleImage.SetActive(shop.Mark == 2);


		//필제서번트 상점 쿨타임
		if (GameExtend.IsFreeServant(m_ServantShopData)) {

			String flagKey = LSUIHandler.Inst.StringBuilderAppendFormat("shopServantFree_{0}", new System.Object[] { m_ServantShopData.Group });
			// With no flag for the group, the start time stays 0, so the elapsed time is the whole
			// client time.
			long flagValue = 0;
			LSHandler.Flag flag;
			if (LSHandler.Inst.flags.TryGetValue(flagKey, out flag)) {
				flagValue = LSHandler.Inst.ToClientTime(flag.iValue);
			}
			
			long result = LSHandler.Inst.clientTime - flagValue;
			// Hours are converted to milliseconds to match the client time, e.g. 24 hours gives
			// 86,400,000.
			double cooldownBase = m_ServantShopData.FreeCooldownHour * 60 * 60 * 1000;

			m_ToolTip.SetFreeEnable(result > (long)cooldownBase);

			if (result > (long)cooldownBase) {
				// Cancelling a pending TimeUpdate stops a countdown left over from data the cell
				// showed before.
				CancelInvoke("TimeUpdate");

				ResourceManager.Inst.LoadTexture(shop.FreeMiddleImage, (texture) => {
					middleImage.image = texture;
				});
			} else {
				ResourceManager.Inst.LoadTexture((firstPrice != null ? firstPrice.MiddleImage : shop.MiddleImage), (texture) => {
					middleImage.image = texture;
				});
				TimeUpdate();
			}
		} else {
			CancelInvoke("TimeUpdate");

			ResourceManager.Inst.LoadTexture((firstPrice != null ? firstPrice.MiddleImage : shop.MiddleImage), (texture) => {
				middleImage.image = texture;
			});
		}
	}

	void SetServant(UIImageView imageView, int id)
	{
		_Datatable.ServantArousal servant = DatatableManager.GetServantArousal(id);
		if (servant == null)
			imageView.image = null;
		else
		{
			ResourceManager.Inst.LoadTexture(servant.ThumbImage, (texture) =>
			                                 {
				imageView.image = texture;
			});
		}
	}

	void TimeUpdate()
	{
		String flagKey = LSUIHandler.Inst.StringBuilderAppendFormat("shopServantFree_{0}", new System.Object[] { m_ServantShopData.Group });
		long flagValue = 0;
		LSHandler.Flag flag;
		if (LSHandler.Inst.flags.TryGetValue(flagKey, out flag)) {
			flagValue = LSHandler.Inst.ToClientTime(flag.iValue);
		}
		
		long result = LSHandler.Inst.clientTime - flagValue;
		double cooldownBase = m_ServantShopData.FreeCooldownHour * 60 * 60 * 1000;

		// The remaining time is shown in seconds, e.g. a 24-hour cooldown with 23 hours elapsed
		// shows 3600.
		m_ToolTip.SetRemainSec(((long)cooldownBase - result) / 1000);
		m_ToolTip.SetFreeEnable(result > (long)cooldownBase);

		if (result > (long)cooldownBase) {
			ResourceManager.Inst.LoadTexture(m_ServantShopData.FreeMiddleImage, (texture) => {
				middleImage.image = texture;
			});
		} else {
			// Polling goes on only while the cooldown is running; the branch above ends it by not
			// rescheduling.
			Invoke("TimeUpdate", 0.2f);
		}
	}

	public void OnClickInformation( UIButton btn )
	{
		// Shows details for the stored shop row; the button is active only when the row's IsInfo
		// is non-zero.
		m_Logic.ShowServantShopItemInfo( m_ServantShopData );
	}
}
