/*
 * Fills one table row with a story entry's servant thumbnail, chapter number and text, using
 * thumbnail id 0 when the entry names no servant.
 */
using UnityEngine;
using STExtensions;

public class UITableViewIntroMovieCell : UITableViewCell
{
	[SerializeField] ServantThumbnail servantThumbnail;
	[SerializeField] UIImageLabel numberLabel;
	[SerializeField] UILabel titleLabel;
	
	_Datatable.StoryText _storyText;
	
	
	public void setData(_Datatable.StoryText storyText)
	{
		_storyText = storyText;
		
		if(storyText.Servant.IsEmpty())
		{
			servantThumbnail.setData(0, false, false);
		}
		else
		{
			// Servant holds the thumbnail id as text, so it is parsed to an int here.
			servantThumbnail.setData(int.Parse(storyText.Servant), false, false);
		}
		
		numberLabel.text = storyText.Chapter.ToString();
		titleLabel.text = storyText.Text;
	}
}
