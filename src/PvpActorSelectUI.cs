/*
 * Drives the popup for choosing which PVP actor fills one slot of the first deck. Init fills
 * m_ActorUIList with pooled items, one per actor in m_AlterSidians, and reads their slots. It must
 * run before Show, which needs the list and m_Ani. Show stores the slot being edited in
 * m_SelectPlaceIndex and preselects an actor. Picking an item sets SelectActor, which toggles the
 * place and remove buttons. Those buttons edit a copy of the deck's slot array and send it with
 * doSetDeck; its callback closes the popup and, on a null result, rereads the slots and rebuilds
 * the ally team.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PvpActorSelectUI : MonoSingle<PvpActorSelectUI>, ILobbyCharactorEventHandeler
{
    [SerializeField] AlterSidianInfoDetailUI m_InfoUI;
    [SerializeField] Transform m_ActorRootPivot;
    [SerializeField] STButton m_BatchButton;
    [SerializeField] STButton m_RemovePlaceButton;
    [SerializeField] GameObject m_CursorObject;
    [SerializeField] STText m_PlaceTitleText;
    [SerializeField] Image m_AP0Hide_CheckImage;

    List<Pvp_LobbyCharacterInfo> m_ActorUIList = new List<Pvp_LobbyCharacterInfo>();
    TweenUIAnimator m_Ani;
    /// <summary>
    /// Zero-based deck slot being edited; Close puts it back to -1. The SelectActor setter compares
    /// against it, so it must be set before an actor is selected.
    /// </summary>
    int m_SelectPlaceIndex = -1;

    Pvp_LobbyCharacterInfo m_SelectActor = null;
    public Pvp_LobbyCharacterInfo SelectActor
    {
        get { return m_SelectActor; }
        // The button states update only when the selection changes. A null value switches off the
        // place button but leaves both buttons' visibility as it was.
        set
        {
            if(value != m_SelectActor)
            {
                if (value != null)
                {
                    // An actor already in the edited slot can only be removed; any other actor can
                    // only be placed there.
                    m_BatchButton.gameObject.SetActive(value.m_PlaceIndex != m_SelectPlaceIndex);
                    m_RemovePlaceButton.gameObject.SetActive(value.m_PlaceIndex == m_SelectPlaceIndex);
                }

                bool interactable = value != null && value.m_PlaceIndex != m_SelectPlaceIndex;
                m_BatchButton.interactable = interactable;

                if (value != null)
                {
                    // The detail panel's callback closes this popup.
                    MonoSingle<AlterSidianInfoDetailUI>.mThis.ShowForBatch(value.Actor,
                        () => { Close(); });
                    // Moves the shared cursor object under the chosen item so it marks the
                    // selection.
                    value.AddChild(m_CursorObject);
                }
            }

            m_SelectActor = value;
        }
    }

    public void Init()
    {
        // Prepares a pool of 30 list items before any are taken from it.
        MonoPoolObject.BuildPool<Pvp_LobbyCharacterInfo>(30);
        PVPDeck deck = null;
        // Only the first deck is used; with no deck, every actor gets slot -1 (unplaced).
        if (LSHandler.m_MyPVPData.m_DecInfos.Count > 0)
        {
            deck = LSHandler.m_MyPVPData.m_DecInfos[0];
        }
        foreach (PVPActor actor in LSHandler.m_MyPVPData.m_AlterSidians.Values)
        {
            int idx = -1;
            if(deck!=null)
            {
                idx = deck.GetPlaceIndex(actor);
            }
            var info = MonoPoolObject.Get<Pvp_LobbyCharacterInfo>();
            info.Init(true, actor, false, this).SetPlaceIndex(idx);
            m_ActorRootPivot.AddChild(info);
            m_ActorUIList.Add(info);
        }
        m_BatchButton.interactable = false;

        // Kept for Show and Close, so Init must run before either of them.
        m_Ani = GetComponent<TweenUIAnimator>();

        UpdatePlaceIndexes();

        ApplyHideShow();
    }

    public void ApplyHideShow()
    {
        // The check image mirrors the saved hide flag.
        m_AP0Hide_CheckImage.gameObject.SetActive(LSHandler.Inst.clientData.PVPActorSelectUI_AP0Hide);
        for (int i = 0; i < m_ActorUIList.Count; i++)
        {
            var info = m_ActorUIList[i];
            if (LSHandler.Inst.clientData.PVPActorSelectUI_AP0Hide)
            {
                // Only an AP of exactly 0 hides an item; negative AP and placed actors with 0 AP
                // are treated the same as in the comparison, so only the value 0 matters here.
                info.gameObject.SetActive(info.Actor.AP != 0);
            }
            else
            {
                info.gameObject.SetActive(true);
            }
        }
    }

    public void Refresh()
    {
        foreach (var item in m_ActorUIList)
        {
            item.Refresh();
        }
    }


    /// <summary>
    /// Returns the first item in list order with AP above 0 and no slot, or null if there is none.
    /// </summary>
    Pvp_LobbyCharacterInfo FindPlaceableActor()
    {
        foreach (var item in m_ActorUIList)
        {
            if (item.Actor.AP <= 0)
                continue;
            if (item.m_PlaceIndex != -1)
                continue;
            return item;
        }
        return null;
    }

    public void Show(int PlaceIndex)
    {
        m_SelectPlaceIndex = PlaceIndex;
        MonoSingle<TouchBlockForPopUp>.mThis.Block = true;

        // The slot number is shown 1-based, so slot 0 shows as 1.
        m_PlaceTitleText.text = SUtil.Format(DatatableManager.GetUIText(UIText.PLACE_TITLE_TEXT), PlaceIndex + 1);

        GameExtend.SetAsFirstSibling_By_PlaceIndex(m_ActorUIList);
        ApplyHideShow();

        var noTmActor = FindPlaceableActor();
        if(noTmActor == null)
        {
            // With nothing placeable, the first item is chosen. This assumes the list has at least
            // one actor.
            this.SelectActor = m_ActorUIList[0];
        }
        else
        {
            this.SelectActor = noTmActor;
        }

        // Show can be called while the popup is already open; in that case the animation does not
        // run again.
        if (!this.m_Ani.IsShow)
            this.m_Ani.Show();
    }

    public void Close()
    {
        // Releases the touch block and closes the detail panel, then clears the selection before
        // resetting the slot to -1.
        MonoSingle<TouchBlockForPopUp>.mThis.Block = false;
        MonoSingle<AlterSidianInfoDetailUI>.mThis.Close();

        m_Ani.Hide();
        SelectActor = null;
        m_SelectPlaceIndex = -1;
    }

    public void OnClick_LobbyActor(Pvp_LobbyCharacterInfo info)
    {
        this.SelectActor = info;
    }

    public void OnTouchLongTime_LobbyActor(Pvp_LobbyCharacterInfo info)
    {

    }

    /// <summary>
    /// Rereads every item's slot from the first deck, or sets all of them to -1 if there is no
    /// deck, then reorders the siblings.
    /// </summary>
    public void UpdatePlaceIndexes()
    {
        PVPDeck deck = null;
        if (LSHandler.m_MyPVPData.m_DecInfos.Count > 0)
        {
            deck = LSHandler.m_MyPVPData.m_DecInfos[0];
        }

        for(int i=0;i<m_ActorUIList.Count;i++)
        {
            int idx = -1;
            if (deck != null)
            {
                idx = deck.GetPlaceIndex(m_ActorUIList[i].Actor);
            }
            m_ActorUIList[i].SetPlaceIndex(idx);
        }

        GameExtend.SetAsFirstSibling_By_PlaceIndex(m_ActorUIList);
    }


    public void HideNoAP_Actors(bool hide)
    {
        for(int i=0;i<m_ActorUIList.Count;i++)
        {
            if (hide)
            {
                // Unlike ApplyHideShow, this hides only unplaced actors, and uses AP <= 0.
                if(m_ActorUIList[i].Actor.AP <=0 && m_ActorUIList[i].m_PlaceIndex == -1)
                {
                    m_ActorUIList[i].gameObject.SetActive(false);
                }
                else
                {
                    m_ActorUIList[i].gameObject.SetActive(true);
                }
            }
            else
            {
                m_ActorUIList[i].gameObject.SetActive(true);
            }
        }
    }

    void RemovePlaceAction(Pvp_LobbyCharacterInfo selectUI, List<int> currentPlace)
    {
        // Does nothing for an actor that has no slot.
        if (selectUI.m_PlaceIndex != -1)
        {
            //현재 배치되어 있다.(다시 넣을 필요 없음)
            currentPlace[selectUI.m_PlaceIndex] = 0;

            // The server call gets the whole slot array. A null result means success. Any other
            // result is shown to the player and logged.
            LSHandler.Inst.doSetDeck(currentPlace.ToArray(), (object result) =>
            {
                this.Close();
                if (result == null)
                {
                    selectUI.SetPlaceIndex(-1);
                    LSSceneLogicSingle<BattleLobbyLogic>.mThis.BuildAllyTeam();
                    this.UpdatePlaceIndexes();
                }
                else
                {
                    PVPConfirmWindow.Show_OK(result.ToString());
                    Debug.LogError(result);
                }
            });
        }
    }

    /// <summary>
    /// Swaps the selected actor into the target slot. Example: the deck is [11,22,33,0,0,0] and
    /// actor 33, in slot 2, goes to slot 0. alreadyIDX is 11, slot 0 becomes 33 and slot 2 becomes
    /// 11, giving [33,22,11,0,0,0]. For an unplaced actor, the target's previous id is simply
    /// overwritten.
    /// </summary>
    void PlaceSetAction(int targetPlaceIndex, Pvp_LobbyCharacterInfo selectUI, List<int> currentPlace)
    {
        //원하는 위치에 넣어줌.
        int alreadyIDX = currentPlace[targetPlaceIndex];

        int curIndex = selectUI.m_PlaceIndex;

        currentPlace[targetPlaceIndex] = selectUI.Actor.idServant;

        if (curIndex != -1)
        {
            currentPlace[curIndex] = alreadyIDX;
        }

        // The callback runs later, so it uses these copies. On failure it only logs the result.
        var localActorref = selectUI;
        var localIDX = targetPlaceIndex;
        LSHandler.Inst.doSetDeck(currentPlace.ToArray(), (object result) =>
        {
            this.Close();
            if (result == null)
            {
                localActorref.SetPlaceIndex(localIDX);

                LSSceneLogicSingle<BattleLobbyLogic>.mThis.BuildAllyTeam();
                this.UpdatePlaceIndexes();
            }
            else
            {
                Debug.LogError(result);
            }
        });
    }

    public void OnClick_RemoveTeam()
    {
        if (this.SelectActor != null)
        {
            PVPDeck deck = null;
            if (LSHandler.m_MyPVPData.m_DecInfos.Count > 0)
            {
                deck = LSHandler.m_MyPVPData.m_DecInfos[0];
            }

            List<int> currentPlace = null;
            if (deck != null)
            {
                // Works on a copy, so the deck itself changes only after the server confirms.
                currentPlace = new List<int>(deck.Deck);
            }
            else
            {
                currentPlace = new List<int>() { 0, 0, 0, 0, 0, 0 };
            }

            RemovePlaceAction(this.SelectActor, currentPlace);
        }
    }


    public void OnClick_Batch()
    {
        // Skips the call when no actor is selected or the actor is already in the edited slot.
        if (this.SelectActor != null && this.SelectActor.m_PlaceIndex != this.m_SelectPlaceIndex)
        {
            PVPDeck deck = null;
            if (LSHandler.m_MyPVPData.m_DecInfos.Count > 0)
            {
                deck = LSHandler.m_MyPVPData.m_DecInfos[0];
            }
            
            List<int> currentPlace = null;
            if(deck != null)
            {
                currentPlace = new List<int>(deck.Deck);
            }
            else
            {
                currentPlace = new List<int>() { 0, 0, 0, 0, 0, 0 };
            }

            int alreadyIDX = currentPlace[m_SelectPlaceIndex];
            if (SelectActor.Actor.AP <= 0)
            {
                // An actor with no AP must first be charged. The callback reads SelectActor and
                // m_SelectPlaceIndex at the time it runs, so both must still hold this choice. A
                // declined charge closes the popup.
                BattleLobbyLogic.MsgBox_ActorAPCharge_ForInventoryUI(SelectActor.Actor, (bool suc) => 
                {
                    if (suc)
                    {
                        SelectActor.Refresh();
                        this.PlaceSetAction(m_SelectPlaceIndex, SelectActor, currentPlace);
                    }
                    else
                    {
                        Close();
                    }
                });
            }
            else
            {
                this.PlaceSetAction(m_SelectPlaceIndex, SelectActor, currentPlace);
            }
        }
        
    }

    public void OnClick_Cancel()
    {
        // Close does not move the cursor, so Cancel puts it back under m_Trans first.
        m_CursorObject.transform.SetParent(m_Trans);
        Close();
    }

    public void OnClick_AP0Hide()
    {
        // Flips the saved flag, applies it at once, then saves the client data. The save result is
        // ignored.
        LSHandler.Inst.clientData.PVPActorSelectUI_AP0Hide = !LSHandler.Inst.clientData.PVPActorSelectUI_AP0Hide;
        ApplyHideShow();

        LSHandler.Inst.doClientDataSet((object error) =>
        {

        });
    }
}
