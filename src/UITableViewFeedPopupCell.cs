/*
 * Fills a custom popup feed row. It loads the left and right images from paths in the feed and
 * looks up the sender and message UI texts by their ids.
 */
using UnityEngine;

public class UITableViewFeedPopupCell : UITableViewFeedCell
{
    [SerializeField]
    private UIImageView leftImageView;

    [SerializeField]
    private UIImageView rightImageView;

    [SerializeField]
    private UILabel nameLabel;

    [SerializeField]
    private UILabel messageLabel;

    private LSHandler.FeedCustomPopup _feedCustomPopup;

    public override void SetData(LSHandler.Feed feed)
    {
        base.SetData(feed);

        _feedCustomPopup = feed as LSHandler.FeedCustomPopup;

        // Any exception thrown while starting the texture loads is caught and ignored, so the
        // label lookups below still run.
        try
        {
            ResourceManager.Inst.LoadTexture(_feedCustomPopup.sLeftImagePath,
                (Texture texture) =>
                {
                    this.leftImageView.image = texture;
                });
            ResourceManager.Inst.LoadTexture(_feedCustomPopup.sRightImagePath,
                (Texture texture) =>
                {
                    this.rightImageView.image = texture;
                });
        }
        catch (System.Exception)
        {

        }

        // If a text lookup throws, the labels keep their previous text.
        try
        {
            this.nameLabel.text = DatatableManager.GetUIText(_feedCustomPopup.idSender);
            this.messageLabel.text = DatatableManager.GetUIText(_feedCustomPopup.idMessage);
        }
        catch (System.Exception)
        {
        }
    }
}
