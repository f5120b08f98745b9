/*
 * Fills a row of servant thumbnails and step flags for consecutive type ids starting at the chosen
 * servant's servantTypeID, then shows the popup with an animation. Each slot is marked as the
 * user's current leader, as reached (id not above the servant's idServant) or as not reached.
 * Tapping a reached slot passes its index to the caller's callback, and any tap hides the popup.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SelectLeaderPopupLogic : MonoBehaviour {
    [SerializeField]
    private List<ServantThumbnail> servantThumbnailList;

    [SerializeField]
    private List<UIImageView> flagImageList;

    [SerializeField]
    private UIView PopUpView;

    public void ShowPopUp(long uidServant, System.Action<int> touchButtonAction = null)
    {
        // An unknown servant key returns before anything is filled, so the popup is never shown.
        if (!LSHandler.Inst.servants.ContainsKey(uidServant))
        {
            return;
        }

        // The loop stops at the shorter list so each thumbnail keeps its matching flag.
        for (int index = 0; index < servantThumbnailList.Count && index < flagImageList.Count; index++)
        {
            servantThumbnailList[index].setData(LSHandler.Inst.servants[uidServant].servantTypeID + index,
                LSHandler.Inst.servants[uidServant].servantTypeID + index == LSHandler.Inst.user.idLeaderServant,
                (LSHandler.Inst.servants[uidServant].servantTypeID + index > LSHandler.Inst.servants[uidServant].idServant));

            // The leader match is tested before the reached test. With servantTypeID 100,
            // idServant 102 and leader 101, index 1 gets "step_over", indexes 0 and 2 get
            // "step_normal" and index 3 gets "step_off".
            if (LSHandler.Inst.user.idLeaderServant == LSHandler.Inst.servants[uidServant].servantTypeID + index)
            {
                flagImageList[index].SetTk2dImage("step_over");
            }
            else if (LSHandler.Inst.servants[uidServant].servantTypeID + index <= LSHandler.Inst.servants[uidServant].idServant)
            {
                flagImageList[index].SetTk2dImage("step_normal");
            }
            else
            {
                flagImageList[index].SetTk2dImage("step_off");
            }

            // A per-iteration copy, so each closure keeps its own slot index instead of sharing
            // the loop variable.
            int buttonIndex = index;
            servantThumbnailList[index].SetTouchDelegate((obj) =>
                {
                    if (touchButtonAction != null)
                    {
                        // The servant is read again at tap time, so slots past idServant only
                        // close the popup.
                        if (LSHandler.Inst.servants[uidServant].servantTypeID + buttonIndex <= LSHandler.Inst.servants[uidServant].idServant)
                        {
                            touchButtonAction(buttonIndex);
                        }
                    }
                    HidePopUp();
                });
        }

        AnimationEffect.PopupShowAnimation(PopUpView);
    }

    void HidePopUp()
    {
        AnimationEffect.PopupHideAnimation(PopUpView);
    }
}
