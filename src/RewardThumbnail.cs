/*
 * Shows one reward's thumbnail and supplies its tooltip data. A caller fills it through one of the
 * setters: SetData, SetTeatimeData, SetDataWithThumPath or SetRouletteData. These store the reward
 * and pick a loader by its type string. The image is loaded through ResourceManager and assigned
 * to thumbnailImage in the load callback, not when the setter returns. The tooltip system later
 * calls GetIDTooltipServant or GetTextTooltip, which read whichever stored reward is non-null,
 * checking _reward first.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardThumbnail : MonoBehaviour, TooltipEventer.IServantTooltipEventer, TooltipEventer.ITextTooltipEventer
{
    public UIImageView getStampImage;//획득 완료된 보상에 표시할 이미지

    public UIImageView thumbnailImage;

    /// <summary>
    /// The frame and its back image are only toggled by SetTeatimeData and SetRouletteData, which
    /// show them for Servant and hide them for every other type; SetData leaves them in whatever
    /// state they were in.
    /// </summary>
    [SerializeField] UIImageView itemFrameImageView;
    [SerializeField] UIImageView frameBackImageView;

    /// <summary>
    /// The tooltip methods check this field before _rouletteReward, so whichever setter ran last
    /// decides which source the tooltips describe.
    /// </summary>
    LSHandler.Reward _reward;
    _Datatable.JJRouletteReward _rouletteReward;

    public void SetOverwriteThumbnail(string path)
    {
        // A null, empty or whitespace-only path returns without loading, so the current thumbnail
        // stays as it is.
        if (path == null || path == string.Empty || path.Trim() == string.Empty)
        {
            return;
        }

        ResourceManager.Inst.LoadTexture(path, delegate (Texture obj)
        {
            thumbnailImage.image = obj;
        });
    }

    /// <summary>
    /// The stamp image is optional; it is only toggled when assigned, and shows when
    /// getStampShowFlag is true.
    /// </summary>
    public void SetData(LSHandler.Reward reward, bool getStampShowFlag = false)
    {
        _reward = reward;
        if (getStampImage != null)
        {
            getStampImage.gameObject.SetActive(getStampShowFlag);
        }

        // An unrecognised type reaches default and loads nothing, so the old thumbnail stays
        // visible even though _reward has already been replaced.
        switch (reward.type)
        {
            case "Servant":
                SetServant(reward);
                break;
            case "Item":
                SetItem(reward);
                break;
            case "Crystal":
                SetCrystal(reward);
                break;
            case "Gold":
                SetGold(reward);
                break;
            case "Ticket":
                SetTicket(reward);
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Loads thumPath directly with no type dispatch and no reward check, and always hides the
    /// stamp; unlike SetOverwriteThumbnail it does not screen out empty paths.
    /// </summary>
    public void SetDataWithThumPath(LSHandler.Reward reward, string thumPath, bool getStampShowFlag = false)
    {
        _reward = reward;
        if (getStampImage != null)
        {
            getStampImage.gameObject.SetActive(false);
        }

        ResourceManager.Inst.LoadTexture(thumPath, delegate (Texture obj)
        {
            thumbnailImage.image = obj;
        });
    }
    /// <summary>
    /// Same type dispatch as SetData, but the stamp is always hidden and the frame views are
    /// switched per type.
    /// </summary>
    public void SetTeatimeData(LSHandler.Reward reward, bool getStampShowFlag = false)
    {
        _reward = reward;
        if (getStampImage != null)
        {
            getStampImage.gameObject.SetActive(false);
        }

        switch (_reward.type)
        {
            case "Servant":
                SetServant(_reward);
                itemFrameImageView.gameObject.SetActive(true);
                frameBackImageView.gameObject.SetActive(true);
                break;
            case "Item":
                SetItem(_reward);
                itemFrameImageView.gameObject.SetActive(false);
                frameBackImageView.gameObject.SetActive(false);
                break;
            case "Crystal":
                SetCrystal(_reward);
                itemFrameImageView.gameObject.SetActive(false);
                frameBackImageView.gameObject.SetActive(false);
                break;
            case "Gold":
                SetGold(_reward);
                itemFrameImageView.gameObject.SetActive(false);
                frameBackImageView.gameObject.SetActive(false);
                break;
            case "Ticket":
                SetTicket(_reward);
                itemFrameImageView.gameObject.SetActive(false);
                frameBackImageView.gameObject.SetActive(false);
                break;
            default:
                break;
        }
    }
   
    /// <summary>
    /// Clearing _reward makes the tooltip methods fall through to the roulette branch for this
    /// thumbnail.
    /// </summary>
    public void SetRouletteData(_Datatable.JJRouletteReward reward)
    {
        _rouletteReward = reward;
        _reward = null;

        if (getStampImage != null)
        {
            getStampImage.gameObject.SetActive(false);
        }

        // Unknown RwdType values load nothing and leave both frame views in their previous state.
        switch (reward.RwdType)
        {
            case "Servant":
                SetServant(reward);
                itemFrameImageView.gameObject.SetActive(true);
                frameBackImageView.gameObject.SetActive(true);
                break;
            case "Item":
                SetItem(reward);
                itemFrameImageView.gameObject.SetActive(false);
                frameBackImageView.gameObject.SetActive(false);
                break;
            case "Crystal":
                SetCrystal(reward);
                itemFrameImageView.gameObject.SetActive(false);
                frameBackImageView.gameObject.SetActive(false);
                break;
            case "Gold":
                SetGold(reward);
                itemFrameImageView.gameObject.SetActive(false);
                frameBackImageView.gameObject.SetActive(false);
                break;
            case "Ticket":
                SetTicket(reward);
                itemFrameImageView.gameObject.SetActive(false);
                frameBackImageView.gameObject.SetActive(false);
                break;
            default:
                break;
        }
    }

    void SetServant(LSHandler.Reward reward)
    {
        // If the check on the reward fails, the method returns without loading, leaving the
        // previous image in place.
        if (!LSHandler.isCorrectReward(reward, null, "Servant", 0))
            return;

        ResourceManager.Inst.LoadTexture(DatatableManager.GetServantImageNameByID(int.Parse(reward.values[0]), ServantImageType.Thumb), delegate (Texture obj)
        {
            this.thumbnailImage.image = obj;
        });
    }

    /// <summary>
    /// Roulette overloads skip the isCorrectReward check; int.Parse throws FormatException if
    /// RwdValue is not an integer string.
    /// </summary>
    void SetServant(_Datatable.JJRouletteReward reward)
    {
        ResourceManager.Inst.LoadTexture(DatatableManager.GetServantImageNameByID(int.Parse(reward.RwdValue), ServantImageType.Thumb), delegate (Texture obj)
        {
            this.thumbnailImage.image = obj;
        });
    }

    void SetItem(LSHandler.Reward reward)
    {
        // Item passes indices 0 and 1, which are the two values entries GetTextTooltip parses for
        // items; the other types check only index 0.
        if (!LSHandler.isCorrectReward(reward, null, "Item", 0, 1))
            return;

        ResourceManager.Inst.LoadTexture(DatatableManager.GetItemImageName(int.Parse(reward.values[0])), delegate(Texture obj)
        {
            this.thumbnailImage.image = obj;
        });
    }

    void SetItem(_Datatable.JJRouletteReward reward)
    {
        ResourceManager.Inst.LoadTexture(DatatableManager.GetItemImageName(int.Parse(reward.RwdValue)), delegate (Texture obj)
        {
            this.thumbnailImage.image = obj;
        });
    }

    void SetCrystal(LSHandler.Reward reward)
    {
        if (!LSHandler.isCorrectReward(reward, null, "Crystal", 0))
            return;

        // The image key is the type string itself, so every Crystal reward shares one thumbnail
        // whatever its amount.
        ResourceManager.Inst.LoadTexture(DatatableManager.GetRewardThumbnailImageName(reward.type), delegate (Texture obj)
        {
            this.thumbnailImage.image = obj;
        });
    }

    /// <summary>
    /// Public variant that keeps the Crystal check but uses an image path supplied by the caller
    /// instead of the table lookup.
    /// </summary>
    public void SetCrystal(LSHandler.Reward reward,string Imagepath)
    {
        if (!LSHandler.isCorrectReward(reward, null, "Crystal", 0))
            return;
        ResourceManager.Inst.LoadTexture(Imagepath, delegate (Texture obj)
        {
            this.thumbnailImage.image = obj;
        });
    }
     

    /// <summary>
    /// Looks up the image by RwdType, as the LSHandler overload does by type, so roulette and
    /// regular crystals resolve to the same key.
    /// </summary>
    void SetCrystal(_Datatable.JJRouletteReward reward)
    {
        ResourceManager.Inst.LoadTexture(DatatableManager.GetRewardThumbnailImageName(reward.RwdType), delegate (Texture obj)
        {
            this.thumbnailImage.image = obj;
        });
    }

    void SetTicket(LSHandler.Reward reward)
    {
        if (!LSHandler.isCorrectReward(reward, null, "Ticket", 0))
            return;

        // Tickets also use the shared per-type image; values[0] is not read here.
        ResourceManager.Inst.LoadTexture(DatatableManager.GetRewardThumbnailImageName(reward.type), delegate (Texture obj)
        {
            this.thumbnailImage.image = obj;
        });
    }

    void SetTicket(_Datatable.JJRouletteReward reward)
    {
        ResourceManager.Inst.LoadTexture(DatatableManager.GetRewardThumbnailImageName(reward.RwdType), delegate (Texture obj)
        {
            this.thumbnailImage.image = obj;
        });
    }

    void SetGold(LSHandler.Reward reward)
    {
        if (!LSHandler.isCorrectReward(reward, null, "Gold", 0))
            return;

        // Gold follows the same per-type image lookup as Crystal and Ticket.
        ResourceManager.Inst.LoadTexture(DatatableManager.GetRewardThumbnailImageName(reward.type), delegate (Texture obj)
        {
            this.thumbnailImage.image = obj;
        });
    }

    void SetGold(_Datatable.JJRouletteReward reward)
    {
        ResourceManager.Inst.LoadTexture(DatatableManager.GetRewardThumbnailImageName(reward.RwdType), delegate (Texture obj)
        {
            this.thumbnailImage.image = obj;
        });
    }

    /// <summary>
    /// Returns the servant ID parsed from the stored reward, or 0 when neither stored reward is a
    /// Servant.
    /// </summary>
    public int GetIDTooltipServant(TooltipEventer tooltipEventer)
    {
        // A non-Servant _reward does not stop the check; control moves on to _rouletteReward.
        if (_reward != null && _reward.type == "Servant")
        {
            return int.Parse(_reward.values[0]);
        }
        else if (_rouletteReward != null && _rouletteReward.RwdType == "Servant")
        {
            return int.Parse(_rouletteReward.RwdValue);
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Returns null when no reward is stored or the type has no text, including Servant, whose
    /// tooltip comes from GetIDTooltipServant.
    /// </summary>
    public string GetTextTooltip(TooltipEventer tooltipEventer)
    {
        if (_reward != null)
        {
            switch (_reward.type)
            {
                case "Item":
                    // For a regular Item, values[0] is parsed as the item ID and values[1] as the
                    // second argument, so both must be integer strings.
                    return LSUIHandler.ItemNameFormat(int.Parse(_reward.values[0]), int.Parse(_reward.values[1]), false);
                case "Crystal":
                    // values[0] goes into the same formatter parameter that the roulette branch
                    // fills with RwdQt.
                    return LSUIHandler.CrystalNameFormat(int.Parse(_reward.values[0]));
                case "Gold":
                    return LSUIHandler.GoldNameFormat(int.Parse(_reward.values[0]));
                case "Ticket":
                    return LSUIHandler.TicketNameFormat(int.Parse(_reward.values[0]));
                default:
                    return null;
            }
        }
        else if (_rouletteReward != null)
        {
            switch (_rouletteReward.RwdType)
            {
                case "Item":
                    // For example, RwdValue "1001" with RwdQt 5 becomes ItemNameFormat(1001, 5,
                    // false).
                    return LSUIHandler.ItemNameFormat(int.Parse(_rouletteReward.RwdValue), _rouletteReward.RwdQt, false);
                case "Crystal":
                    // Roulette rewards pass the quantity field directly, so only Item needs
                    // int.Parse in this branch.
                    return LSUIHandler.CrystalNameFormat(_rouletteReward.RwdQt);
                case "Gold":
                    return LSUIHandler.GoldNameFormat(_rouletteReward.RwdQt);
                case "Ticket":
                    return LSUIHandler.TicketNameFormat(_rouletteReward.RwdQt);
                default:
                    return null;
            }
        }
        else
        {
            return null;
        }
    }
}
