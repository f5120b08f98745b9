/**
*	@file	UITableViewFeedGoodsCell.cs
*	@date	2014/09/18
*	@brief	運営からの同梱物フィードを表示するためのテーブルのCell
*/

using UnityEngine;

/**
*	@brief	運営からの同梱物フィードを表示するためのテーブルのCell
*/
public class UITableViewFeedGoodsCell : UITableViewFeedCell
{
    [SerializeField]
    private UIImageView operatorImageView;
    [SerializeField]
    private UILabel nameLabel;
	[SerializeField]
	private UILabel messageLabel;

    [SerializeField]
    private ServantThumbnail servantThumbnail;
    [SerializeField]
    private ItemThumbnail itemThumbnail;

    /// <summary>
    /// Set only for Goods and unknown feed types. The field below is set only for Custom feeds.
    /// </summary>
    private LSHandler.FeedGoods _feedGoods = null;
    private LSHandler.FeedCustomInappProduct _feedInappProduct = null;

    /// <summary>
    /// Any feed type other than Custom is drawn as goods.
    /// </summary>
    public override void SetData(LSHandler.Feed feed)
    {
        base.SetData( feed );

        // フィードタイプ分け
        switch( (ServerFeedType)feed.idFeed )
        {
        case ServerFeedType.Goods:
            FeedGoodsCellSetData(feed);
            break;
        case ServerFeedType.Custom:
            InappProductCellData(feed);
            break;

        default:
            FeedGoodsCellSetData(feed);
            break;
        }
	}

    // ぎふと
    private void FeedGoodsCellSetData(LSHandler.Feed feed)
    {
        _feedGoods = feed as LSHandler.FeedGoods;

        // The texture loads asynchronously and is assigned in the callback.
        ResourceManager.Inst.LoadTexture(GameSetting.Inst.SupportersThumbnail, tex => operatorImageView.image = tex);

        // The sender and message come from fixed UI text keys, so every goods feed shows the same
        // text.
        nameLabel.text = DatatableManager.GetUIText(GameSetting.Inst.MonthlyPaySender);
        messageLabel.text = DatatableManager.GetUIText(GameSetting.Inst.MonthlyPayMessage);

        // The type string decides which thumbnail is visible. An unlisted type changes neither
        // thumbnail, leaving what an earlier use of this cell showed.
        switch (_feedGoods.type)
        {
        case "crystal":
            itemThumbnail.gameObject.SetActive(true);
            servantThumbnail.gameObject.SetActive(false);
            itemThumbnail.SetCrystal();
            break;

        case "gold":
            itemThumbnail.gameObject.SetActive(true);
            servantThumbnail.gameObject.SetActive(false);
            itemThumbnail.SetGold();
            break;

        case "ticket":
            itemThumbnail.gameObject.SetActive(true);
            servantThumbnail.gameObject.SetActive(false);
            itemThumbnail.SetTicket();
            break;

        case "item":
            itemThumbnail.gameObject.SetActive(true);
            servantThumbnail.gameObject.SetActive(false);
            itemThumbnail.SetData(_feedGoods.idItem);
            break;

        case "servant":
            itemThumbnail.gameObject.SetActive(false);
            servantThumbnail.gameObject.SetActive(true);
            // The two false flags are the same ones UITableViewFeedBattleCell passes for the feed
            // owner's servant.
            servantThumbnail.setData(_feedGoods.idServant, false, false);
            break;
        }
    }

    // ぎふとカスタムギフト
    private void InappProductCellData(LSHandler.Feed feed)
    {
        // Custom feeds carry their own sender and message, unlike goods feeds.
        _feedInappProduct = feed as LSHandler.FeedCustomInappProduct;

        ResourceManager.Inst.LoadTexture(GameSetting.Inst.SupportersThumbnail, tex => operatorImageView.image = tex);

        // Always shows the item thumbnail with the in-app product icon, whatever the feed
        // contains.
        itemThumbnail.gameObject.SetActive(true);
        servantThumbnail.gameObject.SetActive(false);

        itemThumbnail.setInappProductIcon();

        nameLabel.text = _feedInappProduct.sender;
        messageLabel.text = _feedInappProduct.message;
    }
}
