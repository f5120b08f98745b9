/*
 * Fills a notice feed row with the sender, the message, a left portrait and a right thumbnail.
 * SetData runs the base setup, casts the feed, sets both labels and then fills both thumbnail
 * slots. Both thumbnail methods read the _feedNotice field that SetData stores first. Textures
 * arrive through load callbacks, so images may appear after SetData returns. The right slot holds
 * three views, and the notice decides which one is visible.
 */
using System.Collections.Generic;
using UnityEngine;
using STExtensions;

public class UITableViewFeedNoticeCell : UITableViewFeedCell
{
#region SerilzeField

    [SerializeField]
    private UIImageView operatorImageView;

    [SerializeField]
    private UILabel nameLabel;

    [SerializeField]
    private UILabel messageLabel;


    // Right Thumbnail

    [SerializeField]
    private ServantThumbnail servantThumbnail;

    [SerializeField]
    private ItemThumbnail itemThumbnail;

    [SerializeField]
    private UIImageView rightOperatorIamgeView;

#endregion // SerilzeField

    private LSHandler.FeedNotice _feedNotice;

    static private Dictionary<string, int> _dicStringToWorldMapItemType = null;

    public override void SetData(LSHandler.Feed feed)
    {
        base.SetData(feed);

        // Both thumbnail methods below read this field, so it must be set before they run.
        _feedNotice = feed as LSHandler.FeedNotice;

        this.nameLabel.text = _feedNotice.sender;

        this.messageLabel.text = _feedNotice.message;

        SetLeftThumbnail();

        SetRightThumbnail();
    }

    /// <summary>
    /// An empty leftImage falls back to the operator thumbnail path from GameSetting. Either way,
    /// the image view is assigned only when the load callback delivers the texture.
    /// </summary>
    private void SetLeftThumbnail()
    {
        if (_feedNotice.leftImage.IsEmpty() == true)
        {
            ResourceManager.Inst.LoadTexture(GameSetting.Inst.OperatorThumbnail, (Texture tex) => 
                {
                    this.operatorImageView.image = tex;
                });
        }
        else
        {
            ResourceManager.Inst.LoadTexture(_feedNotice.leftImage, (Texture tex) =>
            {
                this.operatorImageView.image = tex;
            });
        }
    }

    /// <summary>
    /// An explicit rightImage takes priority. Without one, the notice type string selects the view.
    /// Each listed type shows exactly one of the three right-side views and fills it. "servant"
    /// uses the servant thumbnail; the other listed types use the item thumbnail. A type not listed
    /// here changes nothing, so all three views keep their previous visibility and content.
    /// </summary>
    private void SetRightThumbnail()
    {
        if (_feedNotice.rightImage.IsEmpty() == true)
        {
            switch (_feedNotice.type)
            {
                case "crystal":
                    this.itemThumbnail.gameObject.SetActive(true);
                    this.servantThumbnail.gameObject.SetActive(false);
                    this.rightOperatorIamgeView.gameObject.SetActive(false);

                    this.itemThumbnail.SetCrystal();
                    break;

                case "gold":
                    this.itemThumbnail.gameObject.SetActive(true);
                    this.servantThumbnail.gameObject.SetActive(false);
                    this.rightOperatorIamgeView.gameObject.SetActive(false);

                    this.itemThumbnail.SetGold();
                    break;
                case "ticket":
                    this.itemThumbnail.gameObject.SetActive(true);
                    this.servantThumbnail.gameObject.SetActive(false);
                    this.rightOperatorIamgeView.gameObject.SetActive(false);

                    this.itemThumbnail.SetTicket();
                    break;
                case "item":
                    this.itemThumbnail.gameObject.SetActive(true);
                    this.servantThumbnail.gameObject.SetActive(false);
                    this.rightOperatorIamgeView.gameObject.SetActive(false);

                    this.itemThumbnail.SetData(_feedNotice.idItem);
                    break;
                case "servant":
                    this.itemThumbnail.gameObject.SetActive(false);
                    this.servantThumbnail.gameObject.SetActive(true);
                    this.rightOperatorIamgeView.gameObject.SetActive(false);

                    this.servantThumbnail.setData(_feedNotice.idServant, false);
                    break;
                case "darkcrystal":
                    this.itemThumbnail.gameObject.SetActive(true);
                    this.servantThumbnail.gameObject.SetActive(false);
                    this.rightOperatorIamgeView.gameObject.SetActive(false);

                    this.itemThumbnail.SetDarkCrystal();
                    break;

                case "darkether":
                    this.itemThumbnail.gameObject.SetActive(true);
                    this.servantThumbnail.gameObject.SetActive(false);
                    this.rightOperatorIamgeView.gameObject.SetActive(false);

                    this.itemThumbnail.SetDarkEther();
                    break;

                case "pack":
                    this.itemThumbnail.gameObject.SetActive(true);
                    this.servantThumbnail.gameObject.SetActive(false);
                    this.rightOperatorIamgeView.gameObject.SetActive(false);

                    this.itemThumbnail.SetPackImage(_feedNotice.idPack);
                    break;
            }
        }
        else
        {
            // With a custom right image, both thumbnails are hidden and the texture loads into the
            // operator image view when its callback fires.
            this.itemThumbnail.gameObject.SetActive(false);
            this.servantThumbnail.gameObject.SetActive(false);
            this.rightOperatorIamgeView.gameObject.SetActive(true);

            ResourceManager.Inst.LoadTexture(_feedNotice.rightImage, (Texture tex) => 
                {
                    this.rightOperatorIamgeView.image = tex;
                });
        }
    }
}
