/*
 * After the base cell setup, fills an item feed row with the owner's servant thumbnail, the item
 * thumbnail, the owner's name and the location name.
 */
using UnityEngine;

public class UITableViewFeedItemCell : UITableViewFeedCell
{
#region SerializeField
    [SerializeField]
    private ServantThumbnail servantThumbnail;

    [SerializeField]
    private ItemThumbnail itemThumbnail;

    [SerializeField]
    private UILabel NameLabel;

    [SerializeField]
    private UILabel locationNameLabel;
#endregion // SerializeField

    private LSHandler.FeedItem _feedItem;

    public override void SetData(LSHandler.Feed feed)
    {
        base.SetData(feed);

        // SetData expects a FeedItem here; any other Feed subtype gives null from this cast.
        _feedItem = feed as LSHandler.FeedItem;

        servantThumbnail.setData(_feedItem.feedOwnerServantID, false);

        itemThumbnail.SetData(_feedItem.idItem);

        NameLabel.text = _feedItem.feedOwnerServantName;

        locationNameLabel.text = _feedItem.LocationName;
    }
}
