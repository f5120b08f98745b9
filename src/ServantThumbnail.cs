/*
 * Fills a character thumbnail from the servant data table and plays a short reveal animation on
 * it. Each set method looks the ID up in Datatable.Inst.dtServant. When the ID is found, it loads
 * the thumbnail texture and picks sprites for the frame, stars and badges. When it is absent, it
 * hides the portrait and badges and shows the plain frame_0. The stored ID is what the tooltip
 * interface returns, a registered delegate receives this thumbnail on tap, and ShowEffect
 * schedules StartEffect by name, which chains rotation and fade callbacks with a repeating random
 * spin.
 */
using System;
using UnityEngine;

public class ServantThumbnail : MonoBehaviour, TooltipEventer.IServantTooltipEventer {

    [SerializeField] protected UIImageView ServantImage;    // 실제 서번트의 이미지
    [SerializeField] protected UIImageView ServantFrameImage;   // 서번트 프레임 이미지
    [SerializeField] protected UIImageView ServantRarityImage;  // 서번트 희귀도 이미지
    [SerializeField] protected UIImageView LeaderImage; // 선택된 서번트인지 T/F
    [SerializeField] protected UIImageView MultipleImage;   // 배율
    [SerializeField] protected UIImageView VoiceMarkImage;  // 음성 보유여부

    [SerializeField]
    protected GameObject effectObject;
    [SerializeField]
    protected UIImageView effectBackgroundImageView;
    [SerializeField]
    protected UIView effectBlingView;

    /// <summary>
    /// Called with this thumbnail on tap; while it is null, taps do nothing.
    /// </summary>
    private System.Action<ServantThumbnail> tapGestureDelegate;
    /// <summary>
    /// Stored by ShowEffect and run when the background fade finishes; a second ShowEffect before
    /// then replaces it.
    /// </summary>
    private Action _endOfAnimation;

    /// <summary>
    /// Written only when the ID is found in dtServant; read by GetIDTooltipServant.
    /// </summary>
    private int _ServantID;
    /// <summary>
    /// Starts true and is overwritten only by setData, so GetGrayState reports true on a thumbnail
    /// that setData has never filled.
    /// </summary>
    private bool _isGrayScale = true;
    /// <summary>
    /// Read by every set method except setOnlyServantData; false keeps the stars hidden even for
    /// rarity 1 to 6.
    /// </summary>
    public bool isShowRarity = true;

    public bool GetGrayState() {
        return _isGrayScale;
    }

    /// <summary>
    /// Full fill: grey mode swaps the frame to frame_normal and hides the stars, the leader and
    /// voice marks follow the arguments and table, and the multiplier badge also depends on the
    /// team kind.
    /// </summary>
    public virtual void setData(int ServantID, bool isLeader = false, bool isGrayScale = false) {
        _isGrayScale = isGrayScale;
        if (Datatable.Inst.dtServant.ContainsKey(ServantID)) {
            ServantImage.gameObject.SetActive(true);
            _ServantID = ServantID;
            ResourceManager.Inst.LoadTexture(Datatable.Inst.dtServant[ServantID].ThumbImage,
                delegate (Texture obj) {
                    ServantImage.image = obj;
                    // The tint is chosen inside the load callback, so it is set together with the
                    // texture. A null texture in grey mode falls back to the lockedfeed sprite,
                    // and full white restores a reused thumbnail that was grey before.
                    if (isGrayScale) {
                        if (obj == null) {
                            ServantImage.SetTk2dImage("lockedfeed");
                        }
                        ServantImage.backgroundColor = new Color(0.4f, 0.4f, 0.4f, 0.8f);
                    } else {
                        ServantImage.backgroundColor = new Color(1f, 1f, 1f, 1f);
                    }
                });

            // Stars show only for rarity 1 through 6 outside grey mode; rarity 3 gives the sprite
            // star3, while 0 or 7 hides the image.
            if (isShowRarity && Datatable.Inst.dtServant[ServantID].Card_Rarity > 0 &&
                Datatable.Inst.dtServant[ServantID].Card_Rarity <= 6 && !isGrayScale) {
                ServantRarityImage.gameObject.SetActive(true);
                ServantRarityImage.SetTk2dImage(LSUIHandler.Inst.StringBuilderAppendFormat("star{0}", Datatable.Inst.dtServant[ServantID].Card_Rarity));
            } else {
                ServantRarityImage.gameObject.SetActive(false);
            }
            // The frame name is frame_ plus the servant's Attribute as a string, or frame_normal
            // when grey.
            ServantFrameImage.SetTk2dImage(LSUIHandler.Inst.StringBuilderAppendFormat("frame_{0}", !isGrayScale ? Datatable.Inst.dtServant[ServantID].Attribute.ToString() : "normal"));
            if (LeaderImage != null) {
                LeaderImage.gameObject.SetActive(isLeader);
            }

            // The badge shows when either multiplier exceeds 1 and attack takes priority, so
            // attack 2 with HP 3 gives icon_2x, and attack 1 with HP 3 gives icon_3y.
            if (MultipleImage != null) {
                int attackMultiple = LSHandler.Inst.GetServantATKMultiple(Datatable.Inst.dtServant[ServantID].typeID);
                int hpMultiple = LSHandler.Inst.GetServantHPMultiple(Datatable.Inst.dtServant[ServantID].typeID);
                MultipleImage.gameObject.SetActive(attackMultiple > 1 || hpMultiple > 1);
                
                if (attackMultiple > 1) {
                    MultipleImage.SetTk2dImage(LSUIHandler.Inst.StringBuilderAppendFormat("icon_{0}x", attackMultiple));
                } else if (hpMultiple > 1) {
                    MultipleImage.SetTk2dImage(LSUIHandler.Inst.StringBuilderAppendFormat("icon_{0}y", hpMultiple));
                }
            }

            if (VoiceMarkImage != null) {
                VoiceMarkImage.gameObject.SetActive(DatatableManager.GetIsServantVoiceByID(ServantID, VoiceType.Get));
            }

            // Runs after the multiplier block, so the raid alliance team hides the badge whatever
            // the multipliers were.
            if (LSUIHandler.Inst.kindOfTeam == KindOfTeam.RAIDALLIANCE && MultipleImage != null) {
                MultipleImage.gameObject.SetActive(false);
            }
        } else {
            ServantImage.gameObject.SetActive(false);
            ServantRarityImage.gameObject.SetActive(false);
            ServantFrameImage.SetTk2dImage("frame_0");
            if (LeaderImage != null) {
                LeaderImage.gameObject.SetActive(false);
            }

            if (MultipleImage != null) {
                MultipleImage.gameObject.SetActive(false);
            }

            if (VoiceMarkImage != null) {
                VoiceMarkImage.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Same fill as setData but without leader, multiplier or voice handling; here grey mode only
    /// tints the portrait, leaving the stars and the attribute frame in colour.
    /// </summary>
    public virtual void setTodayDailyBuffServantData(int ServantID, bool isGrayScale = false) {
        if (Datatable.Inst.dtServant.ContainsKey(ServantID)) {
            ServantImage.gameObject.SetActive(true);
            _ServantID = ServantID;
            ResourceManager.Inst.LoadTexture(Datatable.Inst.dtServant[ServantID].ThumbImage,
                delegate (Texture obj) {
                    ServantImage.image = obj;
                    if (isGrayScale) {
                        if (obj == null) {
                            ServantImage.SetTk2dImage("lockedfeed");
                        }
                        ServantImage.backgroundColor = new Color(0.4f, 0.4f, 0.4f, 0.8f);
                    } else {
                        ServantImage.backgroundColor = new Color(1f, 1f, 1f, 1f);
                    }
                });

            if (isShowRarity && Datatable.Inst.dtServant[ServantID].Card_Rarity > 0 &&
                Datatable.Inst.dtServant[ServantID].Card_Rarity <= 6) {
                ServantRarityImage.gameObject.SetActive(true);
                ServantRarityImage.SetTk2dImage(LSUIHandler.Inst.StringBuilderAppendFormat("star{0}", Datatable.Inst.dtServant[ServantID].Card_Rarity));
            } else {
                ServantRarityImage.gameObject.SetActive(false);
            }
            ServantFrameImage.SetTk2dImage(LSUIHandler.Inst.StringBuilderAppendFormat("frame_{0}", Datatable.Inst.dtServant[ServantID].Attribute.ToString()));
        } else {
            ServantImage.gameObject.SetActive(false);
            ServantRarityImage.gameObject.SetActive(false);
            ServantFrameImage.SetTk2dImage("frame_0");
            if (LeaderImage != null) {
                LeaderImage.gameObject.SetActive(false);
            }

            if (MultipleImage != null) {
                MultipleImage.gameObject.SetActive(false);
            }

            if (VoiceMarkImage != null) {
                VoiceMarkImage.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Raid variant: no tint, and the leader and multiplier badges are always hidden when the ID is
    /// found.
    /// </summary>
    public virtual void setRaidServantData(int ServantID, bool showMultiple=false) {
        if (Datatable.Inst.dtServant.ContainsKey(ServantID)) {
            ServantImage.gameObject.SetActive(true);
            _ServantID = ServantID;
            ResourceManager.Inst.LoadTexture(Datatable.Inst.dtServant[ServantID].ThumbImage,
                delegate (Texture obj) {
                    ServantImage.image = obj;
                });

            if (isShowRarity && Datatable.Inst.dtServant[ServantID].Card_Rarity > 0 &&
                Datatable.Inst.dtServant[ServantID].Card_Rarity <= 6) {
                ServantRarityImage.gameObject.SetActive(true);
                ServantRarityImage.SetTk2dImage(LSUIHandler.Inst.StringBuilderAppendFormat("star{0}", Datatable.Inst.dtServant[ServantID].Card_Rarity));
            } else {
                ServantRarityImage.gameObject.SetActive(false);
            }
            ServantFrameImage.SetTk2dImage(LSUIHandler.Inst.StringBuilderAppendFormat("frame_{0}", Datatable.Inst.dtServant[ServantID].Attribute.ToString()));
            if (LeaderImage != null) {
                LeaderImage.gameObject.SetActive(false);
            }

            if (MultipleImage != null) {
                MultipleImage.gameObject.SetActive(false);
            }
        } else {
            ServantImage.gameObject.SetActive(false);
            ServantRarityImage.gameObject.SetActive(false);
            ServantFrameImage.SetTk2dImage("frame_0");
            if (LeaderImage != null) {
                LeaderImage.gameObject.SetActive(false);
            }

            if (MultipleImage != null) {
                MultipleImage.gameObject.SetActive(false);
            }

            if (VoiceMarkImage != null) {
                VoiceMarkImage.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Replaces any earlier delegate; passing null stops reporting taps.
    /// </summary>
    public void SetTouchDelegate(System.Action<ServantThumbnail> touchDelegate) {
        this.tapGestureDelegate = touchDelegate;
    }

    public int GetIDTooltipServant(TooltipEventer tooltipEventer) {
        return _ServantID;
    }

    /// <summary>
    /// Forwards a tap to the registered delegate with this thumbnail; the recognizer argument is
    /// not used.
    /// </summary>
    void TouchServantThumbnail(UITapGestureRecognizer tagGestureRecognizer) {
        if (this.tapGestureDelegate != null) {
            this.tapGestureDelegate(this);
        }
    }

    /// <summary>
    /// Delays StartEffect by delayTime seconds through Invoke, which finds the method by its string
    /// name, so renaming StartEffect would silently stop the effect.
    /// </summary>
    public virtual void ShowEffect(float delayTime = 0.0f, Action endOfAnimation = null) {
        _endOfAnimation = endOfAnimation;
        Invoke("StartEffect", delayTime);
    }

    void StartEffect() {
        // If any of the three effect references is unset, the effect is skipped and the end
        // callback never runs.
        if (effectObject == null || effectBackgroundImageView == null || effectBlingView == null) {
            return;
        }

        effectObject.SetActive(true);

        //배경과 서번트 이미지의 애니메이션 구현
        effectBackgroundImageView.ChangeRotateAnimation(0.5f, -180.0f, UIView.AnimationCurveOption.Linear, () => {
            effectBackgroundImageView.ChangeRotateAnimation(0.5f, -180.0f, UIView.AnimationCurveOption.Linear);
            effectBackgroundImageView.ChangeAlphaAnimation(0.5f, 0, UIView.AnimationCurveOption.EaseOut, () => {
                effectObject.SetActive(false);
                effectBackgroundImageView.transform.localEulerAngles = new Vector3(0, 0, 0);
                effectBackgroundImageView.alpha = 1.0f;

                //BlingView 애니메이션 구현
                effectBlingView.gameObject.SetActive(true);

                if (_endOfAnimation != null)
                    _endOfAnimation();
            });
        });

        //BlingView의 애니메이션 관련 구현
        effectBlingView.PerformEvent(() => {
            // The action given to PerformEvent with 0.9 hides the bling view and cancels the
            // repeating spin, which would otherwise run every 0.2 seconds indefinitely.
            effectBlingView.gameObject.SetActive(false);
            CancelInvoke("RotateEffectBlingView");
        },0.9f);

        //BlingView 이미지 회전 구현
        InvokeRepeating("RotateEffectBlingView", 0.2f, 0.2f);
    }

    /// <summary>
    /// Called by InvokeRepeating through its name; each call adds a random whole-degree turn from
    /// -180 to 179, since the int overload of Random.Range excludes its upper bound.
    /// </summary>
    void RotateEffectBlingView() {
        effectBlingView.transform.Rotate(0, 0, UnityEngine.Random.Range(-180, 180));
    }

    /// <summary>
    /// Sets only the portrait and stored ID; the frame, stars and badges keep whatever they showed
    /// before.
    /// </summary>
    public void setOnlyServantData(int ServantID)
    {
        if (Datatable.Inst.dtServant.ContainsKey(ServantID))
        {
            ServantImage.gameObject.SetActive(true);
            _ServantID = ServantID;
            ResourceManager.Inst.LoadTexture(Datatable.Inst.dtServant[ServantID].ThumbImage,
                delegate (Texture obj) {
                    ServantImage.image = obj;
                });
        }
        else
        {
            ServantImage.gameObject.SetActive(false);
        }
    }
}
