/*
 * Shows one crystal-charge product in a table and starts its purchase. setData fills the labels
 * from the row and its optional bonus, remembers the ID and bonus, and lays the value, bonus and
 * word labels out side by side. TouchChargeButton checks that the bonus shown still matches the
 * current one and refuses when crystals would overflow. It then either charges directly when the
 * "game" config is "ss_dev" or "ss_stage", or asks for confirmation and starts an in-app purchase.
 */
using UnityEngine;

public class UITableViewCrystalChargeCell : UITableViewCell
{
	public delegate void ReloadDelegateMethod();

	[SerializeField]
	private UIImageView thumbnailImage;

	[SerializeField]
	private UIImageLabel crystalValueImageLabel;

	[SerializeField]
	private UIImageLabel crystalBonusImageLabel;

	[SerializeField]
	private UILabel crystalLabel;

	[SerializeField]
	private UILabel descLabel;

	[SerializeField]
	private UILabel moneyLabel;

	public UITableViewCrystalChargeCell.ReloadDelegateMethod reloadDelegate;

	private int id;

	/// <summary>
	/// Bonus at display time, compared on tap to detect a changed offer.
	/// </summary>
	private int iBonus;

	private string m_DisplayProductName;

	public void setData(_Datatable.CrystalCharge data, LSHandler.CrystalBonus crystalBonus)
	{
		this.id = data.ID;
		ResourceManager.Inst.LoadTexture(data.GoodsThumb, delegate(Texture tex)
		{
			this.thumbnailImage.image = tex;
		});
		this.crystalValueImageLabel.text = data.CrystalValue.ToString();
		if (crystalBonus != null)
		{
			this.iBonus = crystalBonus.iBonus;
			this.crystalBonusImageLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat("(+{0})", new object[]
			{
				this.iBonus
			});
			this.descLabel.text = crystalBonus.sText;
		}
		else
		{
			this.iBonus = 0;
			this.crystalBonusImageLabel.text = string.Empty;
			this.descLabel.text = data.Desc;
		}
		string priceString = ShopUtil.GetPriceString(data);
		// The display name is, for example, "100(+10) " followed by the crystal word; without a
		// bonus, the middle part is empty.
		this.m_DisplayProductName = LSUIHandler.Inst.StringBuilderAppendFormat("{0}{1} {2}", new object[]
		{
			this.crystalValueImageLabel.text,
			this.crystalBonusImageLabel.text,
			DatatableManager.GetUIText(UIText.SHOP_CRYSTALCHARGE_CRYSTAL)
		});
		this.moneyLabel.text = priceString;
		// Each label starts right after the previous one's rendered width. A value label at x 10
		// with width 20 puts the bonus at 33, and a bonus width of 15 puts the word at 53.
		float num = this.crystalValueImageLabel.transform.position.x + this.crystalValueImageLabel.renderer.bounds.size.x;
		if (crystalBonus != null)
		{
			Vector3 position = this.crystalBonusImageLabel.transform.position;
			position.x = num + 3f;
			this.crystalBonusImageLabel.transform.position = position;
			num = position.x + this.crystalBonusImageLabel.renderer.bounds.size.x;
		}
		Vector3 position2 = this.crystalLabel.transform.position;
		position2.x = num + 5f;
		this.crystalLabel.transform.position = position2;
	}

	private void TouchChargeButton(UIButton button)
	{
		LSHandler.CrystalBonus crystalBonus = LSHandler.Inst.GetCrystalBonus(this.id);
		// A bonus that changed since display (for example, shown as +10 but now gone) reloads the
		// table instead of buying; shown as 0 with none now proceeds.
		if ((crystalBonus == null && this.iBonus != 0) || (crystalBonus != null && crystalBonus.iBonus != this.iBonus))
		{
			if (this.reloadDelegate != null)
			{
				this.reloadDelegate();
			}
			return;
		}
		if (this.CrystalOverFlow())
		{
			return;
		}
		string @string = Global.cfg.GetString("game", string.Empty);
		if (@string == "ss_dev" || @string == "ss_stage")
		{
			if (Datatable.Inst.dtCrystalCharge.ContainsKey(this.id))
			{
				LSHandler.Inst.doCrystalCharge(this.id, delegate(object result)
				{
					string message = LSUIHandler.Inst.StringBuilderAppendFormat(DatatableManager.GetUIText(UIText.SHOP_ITEMSHOP_ITEM_NAME_FORMAT), new object[]
					{
						DatatableManager.GetUIText(UIText.SHOP_CRYSTALCHARGE_CRYSTAL),
						Datatable.Inst.dtCrystalCharge[this.id].CrystalValue
					});
					if (result != null)
					{
						SSAlertView.ShowConfirmAlertView(result + "error", null);
					}
					else
					{
						SSAlertView.ShowConfirmAlertView(message, null);
					}
				});
			}
			return;
		}
		SSAlertView.ShowConfirmCancelAlertView(UIText.SHOP_ALERT_CRYSTALCHARGE, delegate(UIAlertView alertView)
		{
			ALInAppBillingManager.PurchaseProduct(this.id, null, this.m_DisplayProductName);
		}, null);
	}

	private bool CrystalOverFlow()
	{
		// Only a balance above the limit blocks the purchase; a balance equal to it is allowed.
		if (LSHandler.Inst.user.iCrystal > GameSetting.Inst.CrystalMaxOverflow)
		{
			SSAlertView.ShowConfirmAlertView(UIText.SHOP_PAYMENTWALL_BUY_CRYSTALOVERFLOW, null);
			return true;
		}
		return false;
	}
}
