/*
 * Renders a group header in the album table in one of three forms: text, attribute icon or rarity
 * stars. Each three-argument setter shows its own element, hides the other two, and redraws the
 * gauge with the group's unlocked and total counts.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITableViewTitleCell : UITableViewCell
{
	[SerializeField] UIImageView rarityIconImageView;
	[SerializeField] UIImageView AttributeIconImageView;
	[SerializeField] UILabel _titleLabel;
	[SerializeField] GuageController gauge;

	/// <summary>
	/// Changes only the text, leaving which elements are visible and the gauge as they were.
	/// </summary>
	public void SetTitle(string title)
	{
		_titleLabel.text = title;
	}

	public void SetTitle(string title, int effectiveValue, int totalValue)
	{
        this._titleLabel.gameObject.SetActive(true);
        this.rarityIconImageView.gameObject.SetActive(false);
        this.AttributeIconImageView.gameObject.SetActive(false);
        // Activated here, though RedrawGauge hides it again when the total is zero or less.
        this.gauge.gameObject.SetActive(true);

		_titleLabel.text = title;
		gauge.RedrawGauge(effectiveValue, totalValue);
	}

	public void SetAttribute(int attribute, int effectiveValue, int totalValue)
	{
        this._titleLabel.gameObject.SetActive(false);
        this.rarityIconImageView.gameObject.SetActive(false);
        this.AttributeIconImageView.gameObject.SetActive(true);
        this.gauge.gameObject.SetActive(true);

		// An attribute outside the listed cases keeps the icon's previous image, which on a reused
		// cell may come from an earlier header.
		switch ((ServantAttributeType)attribute)
		{
		case ServantAttributeType.Darkness:
			AttributeIconImageView.SetTk2dImage("icon_dark");
			break;
		case ServantAttributeType.Electric:
			AttributeIconImageView.SetTk2dImage("icon_thunder");
			break;
		case ServantAttributeType.Flame:
			AttributeIconImageView.SetTk2dImage("icon_fire");
			break;
		case ServantAttributeType.Frozen:
			AttributeIconImageView.SetTk2dImage("icon_ice");
			break;
		case ServantAttributeType.Holy:
			AttributeIconImageView.SetTk2dImage("icon_light");
			break;
		case ServantAttributeType.None:
			AttributeIconImageView.SetTk2dImage("icon_none");
			break;
		}

		gauge.RedrawGauge(effectiveValue, totalValue);
	}

	public void SetRarity(int rarity, int effectiveValue, int totalValue)
	{
        this._titleLabel.gameObject.SetActive(false);
        this.rarityIconImageView.gameObject.SetActive(true);
        this.AttributeIconImageView.gameObject.SetActive(false);
        this.gauge.gameObject.SetActive(true);

		// A rarity outside 1 to 5 likewise keeps whatever star image was set before.
		switch (rarity)
		{
		case 1:
			rarityIconImageView.SetTk2dImage("star1");
			break;
		case 2:
			rarityIconImageView.SetTk2dImage("star2");
			break;
		case 3:
			rarityIconImageView.SetTk2dImage("star3");
			break;
		case 4:
			rarityIconImageView.SetTk2dImage("star4");
			break;
		case 5:
			rarityIconImageView.SetTk2dImage("star5");
			break;
		}

		gauge.RedrawGauge(effectiveValue, totalValue);
	}
}
