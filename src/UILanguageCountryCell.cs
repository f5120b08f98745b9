/*
 * A table cell with a title and a highlight image that SetSelected toggles.
 */
using UnityEngine;

public class UILanguageCountryCell : UITableViewCell 
{
	[SerializeField]
	private UILabel	_titleLabel;
	
	[SerializeField]
	private UISlicedImageView	_selectedImageView;
	
	/// <summary>
	/// Channel values on the 0–255 scale, divided to fit Color's 0–1 range.
	/// </summary>
	private static Color NormalTitleColor		= new Color(48f / 255f, 24f / 255f, 14f / 255f);
	private static Color SelectedTitleColor		= new Color(242f / 255f, 232f / 255f, 129f / 255f);

	public void SetData(string title)
	{
		_titleLabel.text	= title;
	}

	public void SetSelected(bool isSelected)
	{
		// When selected, the cell shows the highlight image and a light title with a shadow.
		// Otherwise it shows a dark title with no shadow.
		_selectedImageView.gameObject.SetActive(isSelected);
		_titleLabel.fontColor	= isSelected ? SelectedTitleColor : NormalTitleColor;
		_titleLabel.isShadow	= isSelected;
	}
}
