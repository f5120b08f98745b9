/*
 * Drives the servant detail scene: it resolves the selected servant from the shared scene data,
 * fills the art, boost badge, share button and info panels, and animates the scene in and out. The
 * art drawn comes from the squad image map in client data, which the leader popup rewrites when
 * the scene is entered from the team list. The share button is lifted by its own height at init,
 * and every show or hide step moves it by that height again, so up and down moves must stay
 * paired.
 */
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;

public class ServantDetailLogic : SceneLogic
{
    [SerializeField]
    private UIView mainView;
    [SerializeField]
    private UIImageView ServantCardImage;
    [SerializeField]
    private UIImageView ServantBattleImage;
    [SerializeField]
    private UIImageView ServantMultipleImage;

    /// <summary>
    /// Slides horizontally between x 0 and x -640; an x below 0 counts as hidden and 0 or more as
    /// shown.
    /// </summary>
    [SerializeField]
    private UIView InformationView;

    [SerializeField]
    private ServantDetailDetailInfo servantDetailInfo;
    [SerializeField]
    private ServantDetailCharacterInfo servantCharacterInfo;
    [SerializeField]
    private ServantDetailSkillInfo servantSkillInfo;
    [SerializeField]
    private ServantDetailIllustraterInfo illustraterInfo;
    [SerializeField]
    private ServantDetailVoiceInfo servantVoiceInfo;

    /// <summary>
    /// Active only for rarity above 3; its resting position depends on the height offsets applied
    /// by init, the animations and the panel toggles.
    /// </summary>
    [SerializeField]
    private UIButton BragFacebookButton;

    /// <summary>
    /// Opened only when the previous scene was the team list.
    /// </summary>
    [SerializeField]
    private SelectLeaderPopupLogic selectLeaderPopup;

    /// <summary>
    /// Runs CustomInit before any animation and leaves the main view fully transparent, so
    /// ShowAnimation can fade it in from 0.
    /// </summary>
    protected override void SceneInit()
    {
        base.SceneInit();
        SceneManager.Inst.SetDefaultBackbuttonDelegate();
        CustomInit();
        mainView.alpha = 0.0f;
    }

    protected override void ShowAnimation(System.Action endOfShowAnimation, System.Action endedShowAnimationEvent)
    {
        // Slides the share button down by its height, undoing the lift applied in CustomInit.
        if (BragFacebookButton.gameObject.activeSelf)
        {
            BragFacebookButton.ChangePositionAnimation(
                0.3f, BragFacebookButton.transform.localPosition.x,BragFacebookButton.transform.localPosition.y - BragFacebookButton.height
            );
        }

        mainView.ChangeAlphaAnimation(
            0.3f, 1.0f, UIView.AnimationCurveOption.EaseOut,
            () =>
            {
                // The base callback runs before the popup check, so the scene counts as shown
                // whether or not the popup opens.
                endOfShowAnimation();

                // The servant is found through the scene data key on each access, and the popup is
                // skipped when the key no longer matches an owned servant.
                if (SceneManager.Inst.beforeSceneName == "ListTeam" && LSHandler.Inst.servants.ContainsKey(LSUIHandler.Inst.dicSceneData["ServantDetail"]))
                {
                    selectLeaderPopup.ShowPopUp(LSHandler.Inst.servants[LSUIHandler.Inst.dicSceneData["ServantDetail"]].uidServant, (buttonIndex) =>
                        {
                            // Checked again because this runs later, after a tap, when the scene
                            // data may have changed.
                            if (!LSHandler.Inst.servants.ContainsKey(LSUIHandler.Inst.dicSceneData["ServantDetail"]))
                            {
                                return;
                            }
                            // Stores servantTypeID + buttonIndex as this servant's display image,
                            // e.g. 100 + 2 = 102; if the map has no entry for idServant, nothing
                            // is stored.
                            if (LSUIHandler.Inst.clientData.currentSquadsImage.ContainsKey(LSHandler.Inst.servants[LSUIHandler.Inst.dicSceneData["ServantDetail"]].idServant))
                            {
                                LSUIHandler.Inst.clientData.currentSquadsImage[LSHandler.Inst.servants[LSUIHandler.Inst.dicSceneData["ServantDetail"]].idServant]
                                = LSHandler.Inst.servants[LSUIHandler.Inst.dicSceneData["ServantDetail"]].servantTypeID + buttonIndex;
                            }

                            if (Datatable.Inst.dtServant.ContainsKey(LSHandler.Inst.servants[LSUIHandler.Inst.dicSceneData["ServantDetail"]].idServant))
                            {
                                // The textures come from the table row of the stored image id
                                // rather than idServant, so the new choice appears at once.
                                ResourceManager.Inst.LoadTexture(Datatable.Inst.dtServant[(int)LSUIHandler.Inst.clientData.currentSquadsImage[LSHandler.Inst.servants[LSUIHandler.Inst.dicSceneData["ServantDetail"]].idServant]].CardImage, (obj) => { this.ServantCardImage.image = obj; });
                                ResourceManager.Inst.LoadTexture(Datatable.Inst.dtServant[(int)LSUIHandler.Inst.clientData.currentSquadsImage[LSHandler.Inst.servants[LSUIHandler.Inst.dicSceneData["ServantDetail"]].idServant]].BattleImage, (obj) => { this.ServantBattleImage.image = obj; });

                            }
                        });
                }
            }
        );
    }

    /// <summary>
    /// Mirrors ShowAnimation: it lifts the share button by its height and fades the main view to 0
    /// before handing control back.
    /// </summary>
    protected override void HideAnimationBeforeLoadNewScene(System.Action endOfHideAnimation)
    {
        if (BragFacebookButton.gameObject.activeSelf)
        {
            BragFacebookButton.ChangePositionAnimation(
                0.3f, BragFacebookButton.transform.localPosition.x, BragFacebookButton.transform.localPosition.y + BragFacebookButton.height
            );
        }

        mainView.ChangeAlphaAnimation(
            0.3f, 0.0f, UIView.AnimationCurveOption.EaseOut,
            () =>
            {
                endOfHideAnimation();
            }
        );
    }

    /// <summary>
    /// Runs after the next scene has loaded; it hides the view and continues immediately.
    /// </summary>
    protected override void HideAnimationAfterLodeNewScene(System.Action endOfHideAnimation)
    {
        this.mainView.gameObject.SetActive(false);
        endOfHideAnimation();
    }
    
    /// <summary>
    /// Resolves the servant key and fills every panel. A "ServantDetailAdd" copy of the key lets
    /// the scene recover it when entered without "ServantDetail", and an existing copy is never
    /// overwritten. The copy is removed once it has been restored. With neither key present,
    /// nothing is set up.
    /// </summary>
    void CustomInit()
    {
        if (LSUIHandler.Inst.dicSceneData.ContainsKey("ServantDetail"))
        {
            if (LSUIHandler.Inst.dicSceneData.ContainsKey("ServantDetailAdd") == false)
            {
                LSUIHandler.Inst.dicSceneData.Add("ServantDetailAdd", LSUIHandler.Inst.dicSceneData["ServantDetail"]);
            }
        }
        else
        {
            if (LSUIHandler.Inst.dicSceneData.ContainsKey("ServantDetailAdd"))
            {
                LSUIHandler.Inst.dicSceneData.Add("ServantDetail", LSUIHandler.Inst.dicSceneData["ServantDetailAdd"]);
                LSUIHandler.Inst.dicSceneData.Remove("ServantDetailAdd");
            }
            else
            {
                return;
            }
        }
            
        // An unknown key returns here, leaving the info panels below unfilled as well.
        if (!LSHandler.Inst.servants.ContainsKey(LSUIHandler.Inst.dicSceneData["ServantDetail"]))
        {
            return;
        }

        // Defaults the display image to the servant's own id, so the lookups through the map below
        // find an entry.
        if (!LSUIHandler.Inst.clientData.currentSquadsImage.ContainsKey(LSHandler.Inst.servants[LSUIHandler.Inst.dicSceneData["ServantDetail"]].idServant))
        {
            LSUIHandler.Inst.clientData.currentSquadsImage[LSHandler.Inst.servants[LSUIHandler.Inst.dicSceneData["ServantDetail"]].idServant] = LSHandler.Inst.servants[LSUIHandler.Inst.dicSceneData["ServantDetail"]].idServant;
        }

        if (Datatable.Inst.dtServant.ContainsKey(LSHandler.Inst.servants[LSUIHandler.Inst.dicSceneData["ServantDetail"]].idServant))
        {
            ResourceManager.Inst.LoadTexture(Datatable.Inst.dtServant[(int)LSUIHandler.Inst.clientData.currentSquadsImage[LSHandler.Inst.servants[LSUIHandler.Inst.dicSceneData["ServantDetail"]].idServant]].CardImage, (obj) => { this.ServantCardImage.image = obj; });
            ResourceManager.Inst.LoadTexture(Datatable.Inst.dtServant[(int)LSUIHandler.Inst.clientData.currentSquadsImage[LSHandler.Inst.servants[LSUIHandler.Inst.dicSceneData["ServantDetail"]].idServant]].BattleImage, (obj) => { this.ServantBattleImage.image = obj; });

            // The badge shows when either multiplier is above 1.
            bool isBoost = LSHandler.Inst.servants[LSUIHandler.Inst.dicSceneData["ServantDetail"]].atkMultipleValue > 1 || LSHandler.Inst.servants[LSUIHandler.Inst.dicSceneData["ServantDetail"]].hpMultipleValue > 1;

            ServantMultipleImage.gameObject.SetActive(isBoost);

            // Attack wins when both are boosted: atk 2 with hp 3 gives "img_2x", while hp 3 alone
            // gives "img_3y".
            if(LSHandler.Inst.servants[LSUIHandler.Inst.dicSceneData["ServantDetail"]].atkMultipleValue > 1)
            {
                ServantMultipleImage.SetTk2dImage(
                    LSUIHandler.Inst.StringBuilderAppendFormat("img_{0}x",
                    LSHandler.Inst.servants[LSUIHandler.Inst.dicSceneData["ServantDetail"]].atkMultipleValue));
            }
            else if (LSHandler.Inst.servants[LSUIHandler.Inst.dicSceneData["ServantDetail"]].hpMultipleValue > 1)
            {
                ServantMultipleImage.SetTk2dImage(
                    LSUIHandler.Inst.StringBuilderAppendFormat("img_{0}y",
                    LSHandler.Inst.servants[LSUIHandler.Inst.dicSceneData["ServantDetail"]].hpMultipleValue));
            }

            // Rarity is read from the servant's own table row, not from the chosen display image.
            BragFacebookButton.gameObject.SetActive(Datatable.Inst.dtServant[LSHandler.Inst.servants[LSUIHandler.Inst.dicSceneData["ServantDetail"]].idServant].Card_Rarity>3);

            // The button is lifted by its height whether or not it is active; ShowAnimation lowers
            // it again only while it is active.
            BragFacebookButton.transform.localPosition =
                new Vector3(BragFacebookButton.transform.localPosition.x,
                                BragFacebookButton.transform.localPosition.y + BragFacebookButton.height,
                                BragFacebookButton.transform.localPosition.z);
        }

        // The detail and skill panels take the scene key, while the character, illustrator and
        // voice panels take the table id idServant.
        servantDetailInfo.setData(LSUIHandler.Inst.dicSceneData["ServantDetail"]);
        servantCharacterInfo.setData(LSHandler.Inst.servants[LSUIHandler.Inst.dicSceneData["ServantDetail"]].idServant);
        servantSkillInfo.setData(LSUIHandler.Inst.dicSceneData["ServantDetail"]);
        illustraterInfo.setData(LSHandler.Inst.servants[LSUIHandler.Inst.dicSceneData["ServantDetail"]].idServant);
        servantVoiceInfo.setData(LSHandler.Inst.servants[LSUIHandler.Inst.dicSceneData["ServantDetail"]].idServant);
        string voiceActor = DatatableManager.GetServantVoiceActorByUID(LSUIHandler.Inst.dicSceneData["ServantDetail"]);
        // Trimming makes a whitespace-only name count as empty.
        voiceActor = voiceActor.Trim();
        // Without a voice actor, the voice panel is hidden and the illustrator panel sits at y 262
        // instead of 296.
        if (string.IsNullOrEmpty(voiceActor))
        {
            this.illustraterInfo.transform.localPosition = new Vector3(this.illustraterInfo.transform.localPosition.x, 262.0f, this.illustraterInfo.transform.localPosition.z);
            this.servantVoiceInfo.gameObject.SetActive(false);
        }
        else
        {
            this.illustraterInfo.transform.localPosition = new Vector3(this.illustraterInfo.transform.localPosition.x, 296.0f, this.illustraterInfo.transform.localPosition.z);
            this.servantVoiceInfo.gameObject.SetActive(true);
        }
    }
    
    /// <summary>
    /// Removing "ServantDetail" before going back means a later entry without a new key falls back
    /// to the "ServantDetailAdd" copy.
    /// </summary>
    void TouchBackButton()
    {
        LSUIHandler.Inst.dicSceneData.Remove("ServantDetail");
        SceneManager.Inst.BackSceneAsync();
    }

    /// <summary>
    /// Chooses a direction from the panel's current x. From hidden (below 0) it slides the panel to
    /// 0, fades the card art out and lifts the share button. From shown it slides the panel to
    /// -640, fades the art back in and lowers the button.
    /// </summary>
    void TouchMoreButton(UIButton button)
    {
        if (this.InformationView.transform.localPosition.x < 0.0f)
        {
            InformationView.ChangePositionAnimation(
                0.3f, 0.0f, InformationView.transform.localPosition.y
            );
            ServantCardImage.ChangeAlphaAnimation(
                0.3f, 0.0f, UIView.AnimationCurveOption.EaseOut
            );

            if (BragFacebookButton.gameObject.activeSelf)
            {
                BragFacebookButton.ChangePositionAnimation(
                    0.3f, BragFacebookButton.transform.localPosition.x, BragFacebookButton.transform.localPosition.y + BragFacebookButton.height
                );
            }
        }
        else
        {
            InformationView.ChangePositionAnimation(
                0.3f, -640.0f , InformationView.transform.localPosition.y
            );
            ServantCardImage.ChangeAlphaAnimation(
                0.3f, 1.0f, UIView.AnimationCurveOption.EaseOut
            );

            if (BragFacebookButton.gameObject.activeSelf)
            {
                BragFacebookButton.ChangePositionAnimation(
                    0.3f, BragFacebookButton.transform.localPosition.x, BragFacebookButton.transform.localPosition.y - BragFacebookButton.height
                );
            }
        }
    }
    
    /// <summary>
    /// Does the same as the hide branch of TouchMoreButton, but only from the shown state, so
    /// repeated swipes cannot move the share button twice.
    /// </summary>
    void SwipeLeft(UISwipeGestureRecognizer swipeGestureRecognizer)
    {
        if( this.InformationView.transform.localPosition.x >= 0.0f )
        {
            InformationView.ChangePositionAnimation(
                0.3f, -640.0f, InformationView.transform.localPosition.y
            );
            ServantCardImage.ChangeAlphaAnimation(
                0.3f, 1.0f, UIView.AnimationCurveOption.EaseOut
            );

            if (BragFacebookButton.gameObject.activeSelf)
            {
                BragFacebookButton.ChangePositionAnimation(
                    0.3f, BragFacebookButton.transform.localPosition.x, BragFacebookButton.transform.localPosition.y - BragFacebookButton.height
                );
            }
        }
    }

    /// <summary>
    /// Does the same as the show branch of TouchMoreButton, guarded to run only from the hidden
    /// state.
    /// </summary>
    void SwipeRight(UISwipeGestureRecognizer swipeGestureRecognizer)
    {
        if (this.InformationView.transform.localPosition.x < 0.0f)
        {
            InformationView.ChangePositionAnimation(
                0.3f, 0.0f, InformationView.transform.localPosition.y
            );
            ServantCardImage.ChangeAlphaAnimation(
                0.3f, 0.0f, UIView.AnimationCurveOption.EaseOut
            );

            if (BragFacebookButton.gameObject.activeSelf)
            {
                BragFacebookButton.ChangePositionAnimation(
                    0.3f, BragFacebookButton.transform.localPosition.x, BragFacebookButton.transform.localPosition.y + BragFacebookButton.height
                );
            }
        }
    }

    /// <summary>
    /// Passes the current servant's uidServant to the share popup, looked up through the scene key
    /// at tap time.
    /// </summary>
    void TouchBragFacebookButton(UIButton button)
    {
        PopupManager.Inst.ShowSNSPopup(LSHandler.Inst.servants[LSUIHandler.Inst.dicSceneData["ServantDetail"]].uidServant);
    }
}
