/*
 * Shows a popup that lists the bomb items for the forest, with a thumbnail, owned count and
 * percentage title for each. Show stores a callback and fills the rows through Init. A tap on a
 * row runs CheckAbleUseBomb and then asks LSHandler to use the item. On success the callback gets
 * a hit value and whether the forest count changed, and the popup hides. _idItems is shared by
 * Init and the touch handler, and each button's marker indexes into it.
 */
using UnityEngine;
using System.Collections.Generic;

public class FondForestBombPopup : MonoBehaviour
{
    [SerializeField] private UIView _thisView;
    [SerializeField] private ServantThumbnail _sertvantThumbnail;
    [SerializeField] private List<ItemThumbnail> _itemThumbnailList;
    [SerializeField] private List<UIImageLabel> _itemCountLabelList;
    [SerializeField] private List<UILabel> _itemTitleLabelList;

    /// <summary>
    /// Set by Show and called after a successful item use with (0 or 1, whether the forest count
    /// changed).
    /// </summary>
    System.Action<int, bool> _useBombDelegate;

    /// <summary>
    /// Item IDs sorted ascending by Init; row i shows _idItems[i], so a button marker must match
    /// its row index.
    /// </summary>
    private List<int> _idItems = new List<int>();

    public void Show(System.Action<int, bool> useBombDelegate)
    {
        // A second Show while the popup is visible is ignored, so the stored callback is not
        // swapped while the rows are on screen.
        if (_thisView.gameObject.activeInHierarchy)
        {
            return;
        }

        _useBombDelegate = useBombDelegate;
        Init();
        AnimationEffect.PopupShowAnimation(_thisView);
    }

    public void Hide()
    {
        if (_thisView.gameObject.activeInHierarchy == false)
        {
            return;
        }

        AnimationEffect.PopupHideAnimation(_thisView);
    }

    private void Init()
    {
        _sertvantThumbnail.setData(LSHandler.Inst.user.idLeaderServant);

        _idItems = DatatableManager.GetItemIDByType(ItemType.FondForestBomb);
        _idItems.Sort();
        // Only the first minCount rows are filled: with 3 thumbnails, 3 title labels and 2 bomb
        // IDs, rows 0 and 1 get data and row 2 keeps what it had.
        var minCount = Mathf.Min(new int[] { _itemThumbnailList.Count, _itemTitleLabelList.Count, _idItems.Count });
        for (int i = 0; i < minCount; i++)
        {
            var itemId = _idItems[i];
            _itemThumbnailList[i].SetData(itemId);
            // An item missing from the user's inventory shows a count of 0.
            var itemCount = (LSHandler.Inst.items.ContainsKey(itemId)) ? LSHandler.Inst.items[itemId].iCount : 0;
            _itemCountLabelList[i].text = LSUIHandler.Inst.StringBuilderAppendFormat("{0}", itemCount);
            // The item's Value is shown as a whole percentage: 0.25 becomes 25, and the cast
            // truncates any fraction.
            var text = LSUIHandler.Inst.StringBuilderAppendFormat(DatatableManager.GetUIText(UIText.FOND_FOREST_BOMB_POPUP_ITEM_TITLE), (int)(Datatable.Inst.dtItem[itemId].Value * 100));
            _itemTitleLabelList[i].text = text;
        }
    }

    /// <summary>
    /// Returns true only when no popup animation is playing, the user has at least 2 forests, and
    /// owns at least one of the item; each refusal other than the animation one shows a message.
    /// </summary>
    private bool CheckAbleUseBomb(int idItem)
    {
        if (_thisView.isAnimationPlaying)
        {
            return false;
        }

        if (LSHandler.Inst.fondForests.Count < 2)
        {
            SSAlertView.ShowConfirmAlertView(UIText.FOND_FOREST_BOMB_NOT_ABLE_MESSAGE);
            return false;
        }

        if (LSHandler.Inst.items.ContainsKey(idItem) == false || LSHandler.Inst.items[idItem].iCount <= 0)
        {
            // With a shop entry, the alert offers a buy button (index 0) that opens the direct
            // shop, and a purchase re-runs Init to refresh the counts; the tap still returns
            // false, so the user taps the item again after buying.
            var itemShop = DatatableManager.GetItemShopByIDItem(idItem);
            if (itemShop == null)
            {
                SSAlertView.ShowConfirmAlertView(UIText.FOND_FOREST_BOMB_NOT_ENOUGH_MESSAGE);
            }
            else
            {
                UIAlertView.ShowAlert(
                    DatatableManager.GetUIText(UIText.FOND_FOREST_BOMB_NOT_ENOUGH_MESSAGE),
                    DatatableManager.GetUIText(UIText.SHOP_BUY, UIText.ALERT_BUTTON_CONFIRM),
                    delegate (UIAlertView alertView, int index)
                    {
                        if (index == 0)
                        {
                            BottomBar.Inst.ShowDirectShopPopup(itemShop.ID, delegate (bool isBuy)
                            {
                                if (isBuy)
                                {
                                    Init();
                                }
                            });
                        }
                    });
            }
            return false;
        }

        return true;
    }

    #region Touch Events

    private void TouchBombItem(UIButton button)
    {
        if (CheckAbleUseBomb(_idItems[button.marker]) == false)
        {
            return;
        }

        // The forest count is read before the request so the callback can report whether using the
        // bomb changed it.
        int beforeCount = LSHandler.Inst.fondForests.Count;
        SceneManager.Inst.ShowLoadingView(0.3f);
        LSHandler.Inst.doItemUse(_idItems[button.marker], delegate (object doItemUseResult)
        {
            SceneManager.Inst.HideLoadingView();
            // A null result means success; any other result is treated as an error message string.
            if (doItemUseResult == null)
            {
                if (_useBombDelegate != null)
                {
                    var afterCount = LSHandler.Inst.fondForests.Count;
                    var itemId = _idItems[button.marker];
                    var hitValue = (Datatable.Inst.dtItem[itemId].Value == 1) ? 0 : 1;
                    _useBombDelegate(hitValue, beforeCount != afterCount);
                }
                Hide();
            }
            else
            {
                var message = (string)doItemUseResult;
                // This one server code is replaced with the localized "not able" text; other
                // messages are shown as received.
                if ("FONDBOMB_COUNT_INVALID".Equals(message))
                {
                    message = DatatableManager.GetUIText(UIText.FOND_FOREST_BOMB_NOT_ABLE_MESSAGE);
                }
                SSAlertView.ShowConfirmAlertView(message);
            }
        });
    }

    /// <summary>
    /// Tapping outside the popup closes it the same way Hide does.
    /// </summary>
    private void TapBackground(UITapGestureRecognizer tapGestureRecognizer)
    {
        Hide();
    }
}

                    #endregion
