/*
 * Fills one popup row for a servant that a side story requires, showing its thumbnail, name and a
 * current/max level label. The current level is the maximum level when the user's max-level book
 * has this servant. Otherwise it is the highest level among owned servants of the same type, or 0
 * when none are owned. The label is red unless the current level equals the maximum.
 */
using UnityEngine;

public class UITableViewServantPopupCollectionCell : UITableViewCell
{
    [SerializeField]
    ServantThumbnail _servantThumbnail;
    [SerializeField]
    UILabel _servantNameLabel;
    [SerializeField]
    UILabel _servantLevelLabel;

    static Color normalColor = new Color(0.19f, 0.09f, 0.05f);
    static Color redColor = Color.red;

    int _idServant;

    public void SetData(int idServant)
    {
        _idServant = idServant;

        _servantThumbnail.setData(_idServant, false);
        _servantNameLabel.text = DatatableManager.GetServantNameByID(_idServant);

        int servantLevel = 0;
        int maxLevel = DatatableManager.GetServantFullMaxLevelByID(_idServant);
        // The book check comes first, so the loop over owned servants runs only for servants not
        // in the book.
        if (LSHandler.Inst.user.CheckServantMaxLvBook(_idServant))
        {
            servantLevel = maxLevel;
        }
        else
        {
            LSHandler.Servant maxLevelServant = null;
            // Example: owned servants of the matching type at levels 30 and 45, with a maximum of
            // 80, give "45/80" in red.
            foreach (var servant in LSHandler.Inst.servants)
            {
                if (servant.Value.servantTypeID != DatatableManager.GetServantTypeID(_idServant))
                    continue;

                if (maxLevelServant == null)
                {
                    maxLevelServant = servant.Value;
                }
                else if (servant.Value.iLV > maxLevelServant.iLV)
                {
                    maxLevelServant = servant.Value;
                }
            }

            if (maxLevelServant != null)
            {
                servantLevel = maxLevelServant.iLV;
            }
        }

        _servantLevelLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat("{0}/{1}", servantLevel, maxLevel);
        _servantLevelLabel.fontColor = servantLevel == maxLevel ? normalColor : redColor;
    }
}
