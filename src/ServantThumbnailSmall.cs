/*
 * Shows a small servant thumbnail from the servant table: portrait texture, rarity stars and an
 * attribute frame. The texture loads asynchronously, and the red or white background is applied in
 * the same callback, so the colour changes only once the image arrives. An id missing from the
 * table hides the portrait and stars and falls back to "frame_0".
 */
using UnityEngine;
using System;

public class ServantThumbnailSmall : MonoBehaviour {
    [SerializeField]
    protected UIImageView ServantImage;
    [SerializeField]
    protected UIImageView ServantFrameImage;
    [SerializeField]
    protected UIImageView ServantRarityImage;

    private int _ServantID;
    private static Color red = new Color(0.666666667f, 0.196078431f, 0.196078431f, 1.0f);
    private static Color white = new Color(1.0f, 1.0f, 1.0f, 1.0f);

    /// <summary>
    /// Set to false to hide the stars regardless of rarity.
    /// </summary>
    public bool isShowRarity = true;

    public virtual void setData(int ServantID, bool isRedBackground = false)
    {
        if (Datatable.Inst.dtServant.ContainsKey(ServantID))
        {
            this.ServantImage.gameObject.SetActive(true);
            _ServantID = ServantID;
            ResourceManager.Inst.LoadTexture(Datatable.Inst.dtServant[ServantID].ThumbImage, (obj) =>
                {
                    this.ServantImage.image = obj;
                    if (isRedBackground)
                    {
                        this.ServantImage.backgroundColor = red;
                    }
                    else
                    {
                        this.ServantImage.backgroundColor = white;
                    }
                });

            // Only rarities 1 to 6 get a star image, e.g. rarity 4 uses "star4"; any other value
            // hides the stars.
            if (isShowRarity && Datatable.Inst.dtServant[ServantID].Card_Rarity > 0 && Datatable.Inst.dtServant[ServantID].Card_Rarity <= 6)
            {
                this.ServantRarityImage.gameObject.SetActive(true);
                this.ServantRarityImage.SetTk2dImage(LSUIHandler.Inst.StringBuilderAppendFormat("star{0}", Datatable.Inst.dtServant[ServantID].Card_Rarity));
            }
            else
            {
                this.ServantRarityImage.gameObject.SetActive(false);
            }
            // The frame name comes from the attribute value, e.g. attribute 2 gives "frame_2".
            this.ServantFrameImage.SetTk2dImage(LSUIHandler.Inst.StringBuilderAppendFormat("frame_{0}", Datatable.Inst.dtServant[ServantID].Attribute.ToString()));
        }

        else
        {
            this.ServantImage.gameObject.SetActive(false);
            this.ServantRarityImage.gameObject.SetActive(false);
            this.ServantFrameImage.SetTk2dImage("frame_0");
        }
    }
}
