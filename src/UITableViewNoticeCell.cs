/*
 * Fills a notice cell with its title and loads the background and right images by name. When a
 * texture fails to load, it falls back to the built-in images "notice_bg" and "notice_notice".
 */
using UnityEngine;

public class UITableViewNoticeCell : UITableViewCell
{
	[SerializeField]
	UIImageView BackgroundImageView = null;

	[SerializeField]
	UIImageView RightImageView = null;
	
	[SerializeField]
	UILabel NoticeTitleLabel = null;
	
	
	public void setData( NoticeLogic.NoticeData data)
	{
		ResourceManager.Inst.LoadTexture( data.backgroundImage, (Texture obj) => {
			if( obj == null)
				BackgroundImageView.SetTk2dImage( "notice_bg");
			else
				BackgroundImageView.image = obj;
		});


		ResourceManager.Inst.LoadTexture( data.rightImage, (Texture obj) => {
			if( obj == null)
				RightImageView.SetTk2dImage( "notice_notice");
			else
				RightImageView.image = obj;
		});


		NoticeTitleLabel.text = data.title;
	}
}
