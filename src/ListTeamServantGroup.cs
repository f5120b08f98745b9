/*
 * Fills a row of servant thumbnails from a ServantGroup's current card list and handles taps on
 * them. A tap stores the group index and the slot marker in dicSceneData under "Servants_Team" and
 * "Servants_Servant" and opens the Servants scene. A long press on an owned servant stores its id
 * under "ServantDetail" and opens that scene. While "ServantDetail" is present, taps are ignored,
 * and setData clears the key again.
 */
using UnityEngine;
using System.Collections.Generic;

public class ListTeamServantGroup : MonoBehaviour
{
    public class ServantGroup
    {
        public int index;
        public List<long> originalCardList = new List<long>();
        public List<long> currentCardList = new List<long>();
    }

    [SerializeField] private List<ServantThumbnail> servantList = new List<ServantThumbnail>();
    private ServantGroup servantData = new ServantGroup();

    public void setData(ServantGroup data)
    {
        // Clearing the ServantDetail key here lets TouchServantImage, which ignores taps while the
        // key is present, respond again.
        if (LSUIHandler.Inst.dicSceneData.ContainsKey("ServantDetail"))
        {
            LSUIHandler.Inst.dicSceneData.Remove("ServantDetail");
        }
        this.servantData = data;
        
        // Indexes servantList with each card position, so there must be at least as many
        // thumbnails as current cards.
        for (int index = 0; index < data.currentCardList.Count; index++)
        {
            if (LSHandler.Inst.servants.ContainsKey(data.currentCardList[index]))
            {
                // Owned servants show their idServant; a thumbnail is flagged as leader when its
                // uid equals the user's uidLeader.
                servantList[index].setData(LSHandler.Inst.servants[data.currentCardList[index]].idServant, (long)LSHandler.Inst.user.uidLeader == data.currentCardList[index], false);
            }
            else
            {
                // An id with no servant entry is passed through as its raw value cast to int,
                // which for an empty slot of 0 is 0.
                servantList[index].setData((int)data.currentCardList[index], (long)LSHandler.Inst.user.uidLeader == data.currentCardList[index], false);
            }
        }
    }

    void TouchServantImage(UITapGestureRecognizer tapGestureRecognizer)
    {
        if (LSUIHandler.Inst.dicSceneData.ContainsKey("ServantDetail"))
        {
            return;
        }
        // Each key is removed before Add because Dictionary.Add throws when the key already
        // exists.
        if (LSUIHandler.Inst.dicSceneData.ContainsKey("Servants_Team"))
        {
            LSUIHandler.Inst.dicSceneData.Remove("Servants_Team");
        }
        LSUIHandler.Inst.dicSceneData.Add("Servants_Team", (long)servantData.index);
        if (LSUIHandler.Inst.dicSceneData.ContainsKey("Servants_Servant"))
        {
            LSUIHandler.Inst.dicSceneData.Remove("Servants_Servant");
        }
        // The tapped view's marker is passed on as the slot position within this group.
        LSUIHandler.Inst.dicSceneData.Add("Servants_Servant", (long)tapGestureRecognizer.parentView.marker);
        SceneManager.Inst.LoadSceneAsync("Servants");
    }

    void PressServantImage(UILongPressGestureRecognizer longPressGestureRecognizer)
    {
        // The marker indexes currentCardList, and only ids found in servants open the detail
        // scene; empty or unknown slots do nothing on long press.
        if (LSHandler.Inst.servants.ContainsKey(servantData.currentCardList[longPressGestureRecognizer.parentView.marker]))
        {
            if (LSUIHandler.Inst.dicSceneData.ContainsKey("ServantDetail"))
            {
                LSUIHandler.Inst.dicSceneData.Remove("ServantDetail");
            }
            LSUIHandler.Inst.dicSceneData.Add("ServantDetail", servantData.currentCardList[longPressGestureRecognizer.parentView.marker]);
            SceneManager.Inst.LoadSceneAsync("ServantDetail");
        }
    }
}
