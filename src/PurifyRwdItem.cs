/*
 * Shows the single reward from an ether summon in a popup and lets the user summon again with the
 * same kind. ShowReward tries the reward kinds in a fixed order: owned servant, servant table id,
 * item, crystal, gold, ticket. The first setter that accepts the reward fills the thumbnail and
 * name and plays the show animation; if none accepts, the end callback is called directly.
 * ShowReward then sets the title and enables or disables Retry by comparing the ether balance with
 * that kind's price. It also keeps the summon kind and hide action, which Retry and Close use.
 * Retry repeats the server request and feeds the new reward back into ShowReward.
 */
using UnityEngine;

public class PurifyRwdItem : MonoBehaviour
{
    [SerializeField]
    private UIView rewardItemView;
    [SerializeField]
    private ServantThumbnail servantThumbnail;
    [SerializeField]
    private ItemThumbnail itemThumbnail;

    [SerializeField]
    private UILabel itemNameLabel;
    [SerializeField]
    private UIButton retrybutton;
    [SerializeField]
    private UILabel EterCount;

    [SerializeField]
    private UILabel PopupTitle;

    [SerializeField]
    private UIButton highsummonbutton;
    [SerializeField]
    private UIButton nomalsummonbutton;
    [SerializeField]
    public UIButton CloseButton;

    private System.Action _hideAction;

    private int SummonNumber;

    public void ShowReward(LSHandler.Reward reward, int summonnumber, System.Action endOfAnimation, System.Action hideAction = null)
    {
        // Order matters: once a setter returns true, the later kinds are not tried.
        if (SetServant(reward))
        {
            AnimationEffect.PopupShowAnimation(rewardItemView, endOfAnimation);
        }
        else if (SetServantID(reward))
        {
            AnimationEffect.PopupShowAnimation(rewardItemView, endOfAnimation);
        }
        else if (SetItem(reward))
        {
            AnimationEffect.PopupShowAnimation(rewardItemView, endOfAnimation);
        }
        else if (SetCrystal(reward))
        {
            AnimationEffect.PopupShowAnimation(rewardItemView, endOfAnimation);
        }
        else if (SetGold(reward))
        {
            AnimationEffect.PopupShowAnimation(rewardItemView, endOfAnimation);
        }
        else if (SetTicket(reward))
        {
            AnimationEffect.PopupShowAnimation(rewardItemView, endOfAnimation);
        }
        else if (endOfAnimation != null)
        {
            endOfAnimation();
        }
        // Kind 1 is checked against the normal price and kind 2 against the high price; any other
        // value leaves the title and Retry unchanged.
        if (summonnumber == 1)
        {
            PopupTitle.text = DatatableManager.GetUIText(UIText.ATELIER_NOMALSUMMONRESULT_TITLE);

            if (LSHandler.Inst.user.iEther < GameSetting.Inst.EtherSummonBasicPrice)
            {
                retrybutton.isDisabled = true;
            }
            else
                retrybutton.isDisabled = false;
        }
        if (summonnumber == 2)
        {
            PopupTitle.text = DatatableManager.GetUIText(UIText.ATELIER_HIGHSUMMONRESULT_TITLE);

            if (LSHandler.Inst.user.iEther < GameSetting.Inst.EtherSummonHighPrice)
            {
                retrybutton.isDisabled = true;
            }
            else
                retrybutton.isDisabled = false;
        }

        // Replaced on every call; Retry passes the stored action back in so it is not lost.
        _hideAction = hideAction;
        SummonNumber = summonnumber;
    }
    
    private bool SetServant(LSHandler.Reward reward)
    {
        if (!LSHandler.isCorrectReward(reward, null, "Servant", new int[]{0}))
            return false;

        // values[0] is a key into the user's own servants; long.Parse throws on non-numeric text,
        // and a servant the user does not own rejects the reward so the next kind is tried.
        long idServantUser = long.Parse(reward.values[0]);
        if (!LSHandler.Inst.servants.ContainsKey(idServantUser))
            return false;

        // Exactly one of the two thumbnails is shown.
        itemThumbnail.gameObject.SetActive(false);
        servantThumbnail.gameObject.SetActive(true);
        servantThumbnail.setData(LSHandler.Inst.servants[idServantUser].idServant);
        itemNameLabel.text = DatatableManager.GetServantNameByID(LSHandler.Inst.servants[idServantUser].idServant);

        return true;
    }
    private bool SetServantID(LSHandler.Reward reward)
    {
        if (!LSHandler.isCorrectReward(reward, null, "ServantID", new int[] { 0 }))
            return false;

        // Unlike SetServant, this looks the id up in the servant table, not in the user's
        // collection.
        int idServant = int.Parse(reward.values[0]);
        if (!Datatable.Inst.dtServant.ContainsKey(idServant))
            return false;

        itemThumbnail.gameObject.SetActive(false);
        servantThumbnail.gameObject.SetActive(true);
        servantThumbnail.setData(idServant);
        itemNameLabel.text = DatatableManager.GetServantNameByID(idServant);
        return true;
    }

    private bool SetItem(LSHandler.Reward reward)
    {
        if (!LSHandler.isCorrectReward(reward, null, "Item", new int[] { 0, 1 }))
            return false;

        // Items need an id in values[0] and a count in values[1]; a count of zero or less rejects
        // the reward.
        int idItem = int.Parse(reward.values[0]);
        int iCount = int.Parse(reward.values[1]);
        if (iCount <= 0)
            return false;

        itemThumbnail.gameObject.SetActive(true);
        servantThumbnail.gameObject.SetActive(false);
        itemThumbnail.SetData(idItem);
        itemNameLabel.text = LSUIHandler.ItemNameFormat(idItem, iCount, false);
        return true;
    }
    private bool SetCrystal(LSHandler.Reward reward)
    {
        if (!LSHandler.isCorrectReward(reward, null, "Crystal", new int[] { 0 }))
            return false;

        // Crystal, gold and ticket follow one pattern: the count is in values[0], and a count of
        // zero or less rejects the reward.
        int iCount = int.Parse(reward.values[0]);
        if (iCount <= 0)
            return false;

        itemThumbnail.gameObject.SetActive(true);
        servantThumbnail.gameObject.SetActive(false);
        itemThumbnail.SetCrystal();
        itemNameLabel.text = LSUIHandler.CrystalNameFormat(iCount);
        return true;
    }
    private bool SetGold(LSHandler.Reward reward)
    {
        if (!LSHandler.isCorrectReward(reward, null, "Gold", new int[] { 0 }))
            return false;

        int iCount = int.Parse(reward.values[0]);
        if (iCount <= 0)
            return false;

        itemThumbnail.gameObject.SetActive(true);
        servantThumbnail.gameObject.SetActive(false);
        itemThumbnail.SetGold();
        itemNameLabel.text = LSUIHandler.GoldNameFormat(iCount);
        return true;
    }
    private bool SetTicket(LSHandler.Reward reward)
    {
        if (!LSHandler.isCorrectReward(reward, null, "Ticket", new int[] { 0 }))
            return false;

        int iCount = int.Parse(reward.values[0]);
        if (iCount <= 0)
            return false;

        itemThumbnail.gameObject.SetActive(true);
        servantThumbnail.gameObject.SetActive(false);
        itemThumbnail.SetTicket();
        itemNameLabel.text = LSUIHandler.TicketNameFormat(iCount);
        return true;
    }
    
    public void HideItem(System.Action endOfAnimation = null)
    {
        // Uses the given callback instead of the stored _hideAction.
        AnimationEffect.PopupHideAnimation(rewardItemView, endOfAnimation);
    }

    private void HideItemView()
    {
        AnimationEffect.PopupHideAnimation(rewardItemView, _hideAction);
    }

    // Callback
    private void Hide(UITapGestureRecognizer tapGestureRecognizer)
    {
        HideItemView();
    }

    private void TouchCloseButton()
    {
        AnimationEffect.PopupHideAnimation(rewardItemView, _hideAction);
    }

    private void TouchRetryButton()
    {
        // Retry stays disabled during the request; on success ShowReward sets it again from the
        // new balance.
        retrybutton.isDisabled = true;
        LSHandler.Inst.doetherSummon(SummonNumber, delegate (object doSummonResult)
        {
            if (doSummonResult == null)
            {
                    LSHandler.Reward findReward = null;
                // As in PurifyLogic, the last reward that matches etherSummon wins.
                foreach (LSHandler.Reward reward in LSHandler.Inst.rewards)
                {

                    if (LSHandler.isCorrectReward(reward, "etherSummon"))
                    {

                        findReward = reward;

                    }

                }



                // No end callback is passed, so the Close button state is left as it is, while
                // _hideAction is passed back to keep it.
                ShowReward(findReward, SummonNumber, null, _hideAction);
                EterCount.text = LSHandler.Inst.user.iEther.ToString();

                // These buttons are only ever disabled here when ether falls below a price.
                if (LSHandler.Inst.user.iEther < GameSetting.Inst.EtherSummonHighPrice)
                {
                    highsummonbutton.isDisabled = true;
                }
                if (LSHandler.Inst.user.iEther < GameSetting.Inst.EtherSummonBasicPrice)
                {
                    nomalsummonbutton.isDisabled = true;
                }
            }
            else
            {

                retrybutton.isDisabled = false;
                SSAlertView.ShowConfirmAlertView(DatatableManager.GetServerErrorText((string)doSummonResult), null);

            }
        }
        );
    }
}
