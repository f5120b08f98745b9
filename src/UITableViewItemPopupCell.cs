/*
 * Configures one row of a reward list. Each public Set method takes one reward source: a raw
 * reward, a crystal incentive row, a package row, club bonus or rank rewards, purify summon
 * rewards, or a servant. It then toggles which thumbnail is visible and writes the name label. For
 * crystal incentive rows, it also computes a progress state from the user's points. That state
 * chooses the background and overlays and can be read back with getRewardState. Each setter
 * changes only the views it touches, so others keep whatever an earlier call set.
 */
using UnityEngine;

public class UITableViewItemPopupCell : UITableViewCell
{
    public enum IncentiveRewardState
    {
        Get,
        Clear,
        Progress,
        None,
    }

    [SerializeField]
    private UISlicedImageView backgroundImageView;

    [SerializeField]
    private ServantThumbnail servantThumbnail;

    [SerializeField]
    private ItemThumbnail itemThumbnail;

    [SerializeField]
    private UILabel itemNameLabel;

    [SerializeField]
    private UIImageView iconImageView;

    [SerializeField]
    private UIImageView clearIcon;

    [SerializeField]
    private UISlicedImageView frontBlockImageView;

    [SerializeField]
    private RewardThumbnail rewardThumnail;

    /// <summary>
    /// This holds the table id from the last SetIncentiveReward or SetPackageReward call. SetState
    /// reads it as a crystal incentive row id.
    /// </summary>
    private int _id;

    /// <summary>
    /// The state stays None until SetIncentiveReward computes it. No other setter changes it.
    /// </summary>
    private IncentiveRewardState _incentiveRewardState = IncentiveRewardState.None;

	/// <summary>
	/// This returns the state from the last SetIncentiveReward call, or None if that method was
	/// never called.
	/// </summary>
	public IncentiveRewardState getRewardState() { return _incentiveRewardState;}
    /// <summary>
    /// The reward types are tested in order and only the first match is applied. A reward matching
    /// none leaves the cell unchanged. Values are parsed with int.Parse, which throws on
    /// non-numeric text. "Servant" treats values[0] as a uid into the user's servants, while
    /// "ServantID" treats it as a servant table id. "Item" needs two values: the item id and the
    /// count.
    /// </summary>
    public void SetReward(LSHandler.Reward reward)
    {
        if (LSHandler.isCorrectReward(reward, null, "Servant", 0))
        {
            this.SetServant(int.Parse(reward.values[0]));
        }
        else if (LSHandler.isCorrectReward(reward, null, "ServantID", 0))
        {
            this.SetServantID(int.Parse(reward.values[0]));
        }
        else if (LSHandler.isCorrectReward(reward, null, "Item", 0, 1))
        {
            this.SetItem(int.Parse(reward.values[0]), int.Parse(reward.values[1]));
        }
        else if (LSHandler.isCorrectReward(reward, null, "Crystal", 0))
        {
            this.SetCrystal(int.Parse(reward.values[0]));
        }
        else if (LSHandler.isCorrectReward(reward, null, "Gold", 0))
        {
            this.SetGold(int.Parse(reward.values[0]));
        }
        else if (LSHandler.isCorrectReward(reward, null, "Ticket", 0))
        {
            this.SetTicket(int.Parse(reward.values[0]));
        }
        else if (LSHandler.isCorrectReward(reward, null, "DarkCrystal", 0))
        {
            this.SetDarkCrystal(int.Parse(reward.values[0]));
        }
        else if (LSHandler.isCorrectReward(reward, null, "DarkEther", 0))
        {
            this.SetDarkEther(int.Parse(reward.values[0]));
        }
    }

    /// <summary>
    /// With p as the user's incentive points, r as this row's RwdPoint and last as the user's
    /// idCrystalIncentive: if p &gt;= r, the state is Get when last &gt;= _id and Clear otherwise.
    /// If RankRange_Min - 1 &lt;= p &lt; r, the state is Progress; anything else is None. Take a
    /// row with id 3, r 300 and RankRange_Min 201. Then p 350 with last 2 gives Clear, p 350 with
    /// last 3 gives Get, p 250 gives Progress (200 &lt;= 250 &lt; 300), and p 100 gives None.
    /// </summary>
    private void SetState()
    {
        if (LSHandler.Inst.crystalIncentive.ContainsKey(LSHandler.Inst.user.uidUser) == true)
        {
            if (LSHandler.Inst.crystalIncentive[LSHandler.Inst.user.uidUser].iPoint >=
                 Datatable.Inst.dtCrystalIncentive[this._id].RwdPoint)
            {
                if (LSHandler.Inst.crystalIncentive[LSHandler.Inst.user.uidUser].idCrystalIncentive >= this._id)
                {
                    this._incentiveRewardState = IncentiveRewardState.Get;
                }
                else if (LSHandler.Inst.crystalIncentive[LSHandler.Inst.user.uidUser].idCrystalIncentive <
                        this._id)
                {
                    this._incentiveRewardState = IncentiveRewardState.Clear;
                }
            }
            else if (Datatable.Inst.dtCrystalIncentive[this._id].RankRange_Min - 1 <=
                     LSHandler.Inst.crystalIncentive[LSHandler.Inst.user.uidUser].iPoint &&
                     LSHandler.Inst.crystalIncentive[LSHandler.Inst.user.uidUser].iPoint <
                     Datatable.Inst.dtCrystalIncentive[this._id].RwdPoint)
            {
                this._incentiveRewardState = IncentiveRewardState.Progress;
            }
            else
            {
                this._incentiveRewardState = IncentiveRewardState.None;
            }
        }
        else
        {
            if (this._id == 1)
            {
                this._incentiveRewardState = IncentiveRewardState.Progress;
            }
            else
            {
                _incentiveRewardState = IncentiveRewardState.None;
            }
        }
    }

    public void SetIncentiveReward(int id)
    {
        // _id must be stored before SetState, because SetState reads the row by this id.
        this._id = id;

        SetState();

        // Get shows the front block overlay, Clear shows the clear icon, and Progress alone uses
        // the highlighted background. None shows no overlay and uses the plain background.
        switch (this._incentiveRewardState)
        {
            case IncentiveRewardState.Get:
                this.frontBlockImageView.gameObject.SetActive(true);
                this.clearIcon.gameObject.SetActive(false);
                this.backgroundImageView.SetTk2dImage("text_box02");
                break;

            case IncentiveRewardState.Clear:
                this.frontBlockImageView.gameObject.SetActive(false);
                this.clearIcon.gameObject.SetActive(true);
                this.backgroundImageView.SetTk2dImage("text_box02");
                break;

            case IncentiveRewardState.Progress:
                this.frontBlockImageView.gameObject.SetActive(false);
                this.clearIcon.gameObject.SetActive(false);
                this.backgroundImageView.SetTk2dImage("text_box02_check");
                break;

            case IncentiveRewardState.None:
                this.frontBlockImageView.gameObject.SetActive(false);
                this.clearIcon.gameObject.SetActive(false);
                this.backgroundImageView.SetTk2dImage("text_box02");
                break;
        }

        _Datatable.CrystalIncentive crystalIncentive = Datatable.Inst.dtCrystalIncentive[this._id];

        // The incentive reward is drawn by rewardThumnail, so the other two thumbnails are hidden.
        // The private setters below never turn rewardThumnail off again.
        this.itemThumbnail.gameObject.SetActive(false);
        this.servantThumbnail.gameObject.SetActive(false);
        this.rewardThumnail.gameObject.SetActive(true);

        // The reward is built from the row's type with values { Rwd_Value, Rwd_Qt }, which is the
        // same two-value shape SetReward expects for "Item".
        LSHandler.Reward rewardData = LSHandler.MakeReward(null, 
            crystalIncentive.Rwd_Type, new string[] { crystalIncentive.Rwd_Value, crystalIncentive.Rwd_Qt.ToString() });
        
        this.rewardThumnail.SetData(rewardData, false);

        // The label shows the row's required points inserted into a UI text format.
        this.itemNameLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat(DatatableManager.GetUIText(UIText.CRYSTALINCENTIVE_LIST_FORMAT), 
            crystalIncentive.RwdPoint.ToString());
    }
    private LSHandler.Reward MakeRewardData(DefineValue type, string value , string Rwd_Qt)
    {
        switch(Datatable.Inst.dtCrystalIncentive[LSHandler.Inst.crystalIncentive[LSHandler.Inst.user.uidUser].idCrystalIncentive+1].Rwd_Type)
        {
            case "Item":
                return LSHandler.MakeReward(null, "Item",
                    new string[] { Datatable.Inst.dtCrystalIncentive[LSHandler.Inst.crystalIncentive[LSHandler.Inst.user.uidUser].idCrystalIncentive + 1].Rwd_Value ,
                    Datatable.Inst.dtCrystalIncentive[LSHandler.Inst.crystalIncentive[LSHandler.Inst.user.uidUser].idCrystalIncentive + 1].Rwd_Qt.ToString() });
            case "Ticket":
                return LSHandler.MakeReward(null, "Ticket",
                            new string[] {Datatable.Inst.dtCrystalIncentive[LSHandler.Inst.crystalIncentive[LSHandler.Inst.user.uidUser].idCrystalIncentive + 1].Rwd_Qt.ToString() });

            case "Gold":
                return LSHandler.MakeReward(null, "Gold",
                            new string[] {Datatable.Inst.dtCrystalIncentive[LSHandler.Inst.crystalIncentive[LSHandler.Inst.user.uidUser].idCrystalIncentive + 1].Rwd_Qt.ToString() });

            case "Crystal":
                return LSHandler.MakeReward(null, "Crystal",
                            new string[] {Datatable.Inst.dtCrystalIncentive[LSHandler.Inst.crystalIncentive[LSHandler.Inst.user.uidUser].idCrystalIncentive + 1].Rwd_Qt.ToString() });

            case "Servant":
                return LSHandler.MakeReward(null, "Servant",
                            new string[] {Datatable.Inst.dtCrystalIncentive[LSHandler.Inst.crystalIncentive[LSHandler.Inst.user.uidUser].idCrystalIncentive + 1].Rwd_Value });
            default:
                break;

        }
        return LSHandler.MakeReward(null, null,
               new string[] { string.Empty});
    }
    /// <summary>
    /// This also overwrites _id with a package row id. Only the thumbnail visibility and label are
    /// changed; the incentive state and background are left alone.
    /// </summary>
    public void SetPackageReward(int id)
    {
        this._id = id;

        _Datatable.PackageDetailInfo packageDetailInfo = Datatable.Inst.dtPackageDetailInfo[this._id];

        bool isServant = packageDetailInfo.Item_Type == "Servant";

        // Only "Servant" shows the servant thumbnail. Any other type shows the item thumbnail, but
        // a type not handled by the switch leaves that thumbnail's previous content.
        this.itemThumbnail.gameObject.SetActive(isServant == false);
        this.servantThumbnail.gameObject.SetActive(isServant == true);

        switch (packageDetailInfo.Item_Type)
        {
            case "Crystal":
                this.itemThumbnail.SetCrystal();
                break;

            case "Gold":
                this.itemThumbnail.SetGold();
                break;

            case "Ticket":
                this.itemThumbnail.SetTicket();
                break;

            case "Item":
                this.itemThumbnail.SetData(int.Parse(packageDetailInfo.Item_Value));
                break;

            case "Servant":
                this.servantThumbnail.setData(int.Parse(packageDetailInfo.Item_Value), false);
                break;
        }

        // Item_Name serves as the format string, and Item_Qt is inserted into it.
        this.itemNameLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat(packageDetailInfo.Item_Name, packageDetailInfo.Item_Qt);
    }

    public void SetClubBonusReward(int idBonusRankRwd)
    {
        // An unknown id hides both thumbnails and blanks the label instead of throwing.
        if (Datatable.Inst.dtClubCircleRwdList.ContainsKey(idBonusRankRwd) == false)
        {
            this.itemThumbnail.gameObject.SetActive(false);
            this.servantThumbnail.gameObject.SetActive(false);
            this.itemNameLabel.text = string.Empty;
            return;
        }

        _Datatable.ClubCircleRwdList clubCircleRwdList = Datatable.Inst.dtClubCircleRwdList[idBonusRankRwd];


        bool isServant = clubCircleRwdList.RwdType == "Servant";

        this.itemThumbnail.gameObject.SetActive(isServant == false);
        this.servantThumbnail.gameObject.SetActive(isServant == true);

        switch (clubCircleRwdList.RwdType)
        {
            case "Crystal":
                this.itemThumbnail.SetCrystal();
                break;

            case "Gold":
                this.itemThumbnail.SetGold();
                break;

            case "Ticket":
                this.itemThumbnail.SetTicket();
                break;

            case "Item":
                this.itemThumbnail.SetData(int.Parse(clubCircleRwdList.RwdValue));
                break;

            case "Servant":
                this.servantThumbnail.setData(int.Parse(clubCircleRwdList.RwdValue), false);
                break;
        }

        if (clubCircleRwdList != null)
        {
            // The title serves as the format string, and the minimum and maximum quantities are
            // inserted into it.
            this.itemNameLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat(clubCircleRwdList.RwdTitle, clubCircleRwdList.RwdQt_Min, clubCircleRwdList.RwdQt_Max);
        }
    }

    public void SetClubRankReward(int idClubRankRwd)
    {
        // An unknown id hides both thumbnails and blanks the label.
        if (Datatable.Inst.dtClubRankRwd.ContainsKey(idClubRankRwd) == false)
        {
            this.itemThumbnail.gameObject.SetActive(false);
            this.servantThumbnail.gameObject.SetActive(false);
            this.itemNameLabel.text = string.Empty;
            return;
        }

        _Datatable.ClubRankRwd clubRankRwd = Datatable.Inst.dtClubRankRwd[idClubRankRwd];

        bool isServant = clubRankRwd.RwdType == "Servant";

        this.itemThumbnail.gameObject.SetActive(isServant == false);
        this.servantThumbnail.gameObject.SetActive(isServant == true);

        switch (clubRankRwd.RwdType)
        {
            case "Crystal":
                this.itemThumbnail.SetCrystal();
                break;

            case "Gold":
                this.itemThumbnail.SetGold();
                break;

            case "Ticket":
                this.itemThumbnail.SetTicket();
                break;

            case "Item":
                this.itemThumbnail.SetData(int.Parse(clubRankRwd.RwdValue));
                break;

            case "Servant":
                this.servantThumbnail.setData(int.Parse(clubRankRwd.RwdValue), false);
                break;
        }

        // Unlike the club bonus reward, the title is shown as-is, with no quantity formatting.
        this.itemNameLabel.text = clubRankRwd.RwdTitle;
    }

    /// <summary>
    /// An administrator gets the highlighted background and the forest icon; everyone else gets the
    /// plain background with no icon. Only this method and the SetRaidBossGetServant overloads
    /// change the icon, so it keeps its last setting after the other setters run.
    /// </summary>
    public void SetFondForestGetServant(int idServant, bool isAdministrator)
    {
        if (isAdministrator == true)
        {
            this.backgroundImageView.SetTk2dImage("text_box02_check");
            this.iconImageView.gameObject.SetActive(true);
            this.iconImageView.SetTk2dImage("icon_theforest");
        }
        else
        {
            this.backgroundImageView.SetTk2dImage("text_box02");
            this.iconImageView.gameObject.SetActive(false);
        }
        
        this.SetServantID(idServant);
    }

    /// <summary>
    /// The highlighted background and the new-arrival icon are shown when isArrival is false. When
    /// it is true, the plain background is shown without an icon.
    /// </summary>
    public void SetRaidBossGetServant(int enemyId, bool isArrival)
    {
        if (isArrival == false)
        {
            this.backgroundImageView.SetTk2dImage("text_box02_check");
            this.iconImageView.gameObject.SetActive(true);
            this.iconImageView.SetTk2dImage("newarrival");
        }
        else
        {
            this.backgroundImageView.SetTk2dImage("text_box02");
            this.iconImageView.gameObject.SetActive(false);
        }

		// The enemy table is keyed by the id's string form, and the servant to show comes from
		// that enemy row.
		this.SetServantID(Datatable.Inst.dtEnemy[enemyId.ToString()].ServantID);
    }

    public void SetRaidBossGetServant(int servantId)
    {
        this.backgroundImageView.SetTk2dImage("text_box02");
        this.iconImageView.gameObject.SetActive(false);

        this.SetServantID(servantId);
    }

    public void SetPurifySummonReward(int idPurifyRwd)
    {
        if (Datatable.Inst.dtEtherSummonRwdList.ContainsKey(idPurifyRwd) == false)
        {
            this.itemThumbnail.gameObject.SetActive(false);
            this.servantThumbnail.gameObject.SetActive(false);
            this.itemNameLabel.text = string.Empty;
            return;
        }

        _Datatable.EtherSummonRwdList rwdList = Datatable.Inst.dtEtherSummonRwdList[idPurifyRwd];

        bool isServant = rwdList.RwdType == "Servant";

        this.itemThumbnail.gameObject.SetActive(isServant == false);
        this.servantThumbnail.gameObject.SetActive(isServant == true);

        switch (rwdList.RwdType)
        {
            case "Crystal":
                this.itemThumbnail.SetCrystal();
                break;

            case "Gold":
                this.itemThumbnail.SetGold();
                break;

            case "Ticket":
                this.itemThumbnail.SetTicket();
                break;

            case "Item":
                this.itemThumbnail.SetData(int.Parse(rwdList.RwdValue));
                break;

            case "Servant":
                this.servantThumbnail.setData(int.Parse(rwdList.RwdValue), false);
                break;
        }

        if (rwdList != null)
        {
            this.itemNameLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat(rwdList.RwdTitle, rwdList.RwdQt_Min, rwdList.RwdQt_Max);
        }
    }

	/// <summary>
	/// Each private setter below shows the item thumbnail, hides the servant thumbnail and writes a
	/// count-formatted name. They do not touch rewardThumnail, the background or the icon.
	/// </summary>
	private void SetItem(int idItem, int count)
	{
		this.itemThumbnail.gameObject.SetActive(true);
		this.servantThumbnail.gameObject.SetActive(false);

		this.itemThumbnail.SetData(idItem);

		this.itemNameLabel.text = LSUIHandler.ItemNameFormat(idItem, count);
	}
	private void SetCrystal(int count)
	{
		this.itemThumbnail.gameObject.SetActive(true);
		this.servantThumbnail.gameObject.SetActive(false);

        this.itemThumbnail.SetCrystal();


		this.itemNameLabel.text = LSUIHandler.CrystalNameFormat(count);
	}
	private void SetGold(int count)
	{
		this.itemThumbnail.gameObject.SetActive(true);
		this.servantThumbnail.gameObject.SetActive(false);

        this.itemThumbnail.SetGold();

		this.itemNameLabel.text = LSUIHandler.GoldNameFormat(count);
	}
	private void SetTicket(int count)
	{
		this.itemThumbnail.gameObject.SetActive(true);
		this.servantThumbnail.gameObject.SetActive(false);

        this.itemThumbnail.SetTicket();

		this.itemNameLabel.text = LSUIHandler.TicketNameFormat(count);
	}
	private void SetDarkEther(int count)
	{
		this.itemThumbnail.gameObject.SetActive(true);
		this.servantThumbnail.gameObject.SetActive(false);

		this.itemThumbnail.SetDarkEther();

		this.itemNameLabel.text = LSUIHandler.DarkEtherNameFormat(count);
	}
	private void SetDarkCrystal(int count)
	{
		this.itemThumbnail.gameObject.SetActive(true);
		this.servantThumbnail.gameObject.SetActive(false);

		this.itemThumbnail.SetDarkCrystal();

		this.itemNameLabel.text = LSUIHandler.DarkCrystalNameFormat(count);
	}

	/// <summary>
	/// The uid is looked up in the user's servants to get the table id, which then drives both the
	/// thumbnail and the name.
	/// </summary>
	public void SetServant(long uidServant)
	{       
		this.itemThumbnail.gameObject.SetActive(false);
		this.servantThumbnail.gameObject.SetActive(true);
        this.servantThumbnail.setData(LSHandler.Inst.servants[uidServant].idServant, false);

		this.itemNameLabel.text = DatatableManager.GetServantNameByID(LSHandler.Inst.servants[uidServant].idServant);
	}
    /// <summary>
    /// Unlike SetServant, this takes a servant table id directly, with no lookup in the user's
    /// servants.
    /// </summary>
    public void SetServantID(int idServant)
    {
        this.itemThumbnail.gameObject.SetActive(false);
        this.servantThumbnail.gameObject.SetActive(true);
        this.servantThumbnail.setData(idServant, false);

        this.itemNameLabel.text = DatatableManager.GetServantNameByID(idServant);
    }
}
