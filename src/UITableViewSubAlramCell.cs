/*
 * Shows one notification sub-setting row with a pair of on/off buttons and writes the choice into
 * gameSettingData. SetData must come first: it stores the sub type that SetEnable, IsServerSave
 * and TouchToggleButton all switch on, sets the title and shows the button that matches the stored
 * flag. On a tap, local-only types update and save at once. MessageRecived, FriendHelp,
 * RaidBossCall and any unlisted type go to the server first and change locally only when the
 * call's result is null.
 */
using UnityEngine;

public class UITableViewSubAlramCell : UITableViewCell
{
     [SerializeField] private UILabel         TitleLabel;
     /// <summary>
     /// Only the button at the current index is active: index 1 when the setting is on, 0 when it
     /// is off.
     /// </summary>
     [SerializeField] private UIButton []     ToggleButtons;
     /// <summary>
     /// Set by SetData and read by every later switch; before that it holds the enum's default
     /// value.
     /// </summary>
     private AlramSubType mAlramSubType;
     
    public void SetData(AlramSubType _alramSubType)
    {
        mAlramSubType = _alramSubType;
        TitleLabel.text = DatatableManager.GetUIText(GetUITextID(_alramSubType));
        SetToggle(mAlramSubType);
    }
    
    /// <summary>
    /// Reads the stored flag for the type and shows button 1 for on or button 0 for off; a type not
    /// listed here leaves the buttons as they were.
    /// </summary>
    void SetToggle(AlramSubType _alaramSubType)
    {
        switch(_alaramSubType)
        {
            case AlramSubType.AP_Charge:
                ToggleButton(LSUIHandler.Inst.gameSettingData.enable_Sub_AP_Charge ? 1 : 0 , ToggleButtons);
                break;
                
            case AlramSubType.MP_Charge:
                ToggleButton(LSUIHandler.Inst.gameSettingData.enable_Sub_MP_Charge ? 1 : 0 , ToggleButtons);
                break;
                
            case AlramSubType.PondForestFreeChange:
                ToggleButton(LSUIHandler.Inst.gameSettingData.enable_Sub_PondForestFreeChange ? 1 : 0 , ToggleButtons);
                break;
                
            case AlramSubType.AdvertiseFeedInit:
                ToggleButton(LSUIHandler.Inst.gameSettingData.enable_Sub_AdvertiseFeedInit ? 1 : 0 , ToggleButtons);
                break;
                
            case AlramSubType.JJLuckyDrawFree:
                ToggleButton(LSUIHandler.Inst.gameSettingData.enable_Sub_JJLuckyDrawFree ? 1 : 0 , ToggleButtons);
                break;
                
            case AlramSubType.FreeLuckyDraw:
                ToggleButton(LSUIHandler.Inst.gameSettingData.enable_Sub_FreeLuckyDraw ? 1 : 0 , ToggleButtons);
                break;
                
            case AlramSubType.FeedDestroy:
                ToggleButton(LSUIHandler.Inst.gameSettingData.enable_Sub_FeedDestroy ? 1 : 0 , ToggleButtons);
                break;
                
            case AlramSubType.NotExplore:
                ToggleButton(LSUIHandler.Inst.gameSettingData.enable_Sub_NotExplore ? 1 : 0 , ToggleButtons);
                break;
                
            case AlramSubType.ExploreComplete:
                ToggleButton(LSUIHandler.Inst.gameSettingData.enable_Sub_ExploreComplete ? 1 : 0 , ToggleButtons);
                break;
                
            case AlramSubType.MessageRecived:
                ToggleButton(LSUIHandler.Inst.gameSettingData.enable_Sub_MessageRecived ? 1 : 0 , ToggleButtons);
                break;
                
            case AlramSubType.FriendHelp:
                ToggleButton(LSUIHandler.Inst.gameSettingData.enable_Sub_FriendHelp ? 1 : 0 , ToggleButtons);
                break;
                
            case AlramSubType.RaidBossCall:
                ToggleButton(LSUIHandler.Inst.gameSettingData.enable_Sub_RaidBossCall ? 1 : 0 , ToggleButtons);
                break;
        }
    }
    
    /// <summary>
    /// Writes the new value into the matching gameSettingData flag. Nothing is saved here, so
    /// callers follow it with SaveData; a type not listed changes nothing.
    /// </summary>
    void SetEnable(bool isEnable)
    {
        switch(mAlramSubType)
        {
            case AlramSubType.AP_Charge:
                LSUIHandler.Inst.gameSettingData.enable_Sub_AP_Charge = isEnable;
                break;
                
            case AlramSubType.MP_Charge:
                LSUIHandler.Inst.gameSettingData.enable_Sub_MP_Charge = isEnable;
                break;
                
            case AlramSubType.PondForestFreeChange:
                LSUIHandler.Inst.gameSettingData.enable_Sub_PondForestFreeChange = isEnable;
                break;
                
            case AlramSubType.AdvertiseFeedInit:
                LSUIHandler.Inst.gameSettingData.enable_Sub_AdvertiseFeedInit = isEnable;
                break;
                
            case AlramSubType.JJLuckyDrawFree:
                LSUIHandler.Inst.gameSettingData.enable_Sub_JJLuckyDrawFree = isEnable;
                break;
                
            case AlramSubType.FreeLuckyDraw:
                LSUIHandler.Inst.gameSettingData.enable_Sub_FreeLuckyDraw = isEnable;
                break;
                
            case AlramSubType.FeedDestroy:
                LSUIHandler.Inst.gameSettingData.enable_Sub_FeedDestroy = isEnable;
                break;
                
            case AlramSubType.NotExplore:
                LSUIHandler.Inst.gameSettingData.enable_Sub_NotExplore = isEnable;
                break;
                
            case AlramSubType.ExploreComplete:
                LSUIHandler.Inst.gameSettingData.enable_Sub_ExploreComplete = isEnable;
                break;
                
            case AlramSubType.MessageRecived:
                LSUIHandler.Inst.gameSettingData.enable_Sub_MessageRecived = isEnable;
                break;
                
            case AlramSubType.FriendHelp:
                LSUIHandler.Inst.gameSettingData.enable_Sub_FriendHelp = isEnable;
                break;
                
            case AlramSubType.RaidBossCall:
                LSUIHandler.Inst.gameSettingData.enable_Sub_RaidBossCall = isEnable;
                break;
        }
    }
    
    /// <summary>
    /// Maps each sub type to its title text; any other value falls back to the AP_Charge title.
    /// </summary>
    UIText GetUITextID(AlramSubType _alaramSubType)
    {
        switch(_alaramSubType)
        {
            case AlramSubType.AP_Charge:
                return UIText.ALARAM_SUB_AP_Charge;
                
            case AlramSubType.MP_Charge:
                return UIText.ALARAM_SUB_MP_Charge;
                
            case AlramSubType.PondForestFreeChange:
                return UIText.ALARAM_SUB_PondForestFreeChange;
                
            case AlramSubType.AdvertiseFeedInit:
                return UIText.ALARAM_SUB_AdvertiseFeedInit;
                
            case AlramSubType.JJLuckyDrawFree:
                return UIText.ALARAM_SUB_JJLuckyDrawFree;
                
            case AlramSubType.FreeLuckyDraw:
                return UIText.ALARAM_SUB_FreeLuckyDraw;
                
            case AlramSubType.FeedDestroy:
                return UIText.ALARAM_SUB_FeedDestroy;
                
            case AlramSubType.NotExplore:
                return UIText.ALARAM_SUB_NotExplore;
                
            case AlramSubType.ExploreComplete:
                return UIText.ALARAM_SUB_ExploreComplete;
                
            case AlramSubType.MessageRecived:
                return UIText.ALARAM_SUB_MessageRecived;
                
            case AlramSubType.FriendHelp:
                return UIText.ALARAM_SUB_FriendHelp;
                
            case AlramSubType.RaidBossCall:
                return UIText.ALARAM_SUB_RaidBossCall;
                
            default:
                return UIText.ALARAM_SUB_AP_Charge;
        }
    }
    
    /// <summary>
    /// Activates only buttons[index] and deactivates the rest; an index outside the array leaves
    /// every button hidden.
    /// </summary>
    void ToggleButton(int index, UIButton[] buttons)
    {
        for (int i = 0; i < buttons.Length; ++i)
        {
            buttons[i].gameObject.SetActive(i == index);
        }
    }

    void TouchToggleButton(UIButton button)
    {
        // The visible button's marker is read as its position, so tapping button 0, shown while
        // off, turns the setting on and tapping button 1 turns it off.
        bool isEnable = button.marker == 0;
        
        // The server call carries three sub flags at once. Only the one for this row takes the new
        // value; the other two and the event, game and help push flags are sent with their stored
        // values, so they stay as they were.
        if(IsServerSave())
        {
            // The loading view stays up until the callback hides it, whatever the result.
            SceneManager.Inst.ShowLoadingView(0.3f);
               
            LoginManager.Inst.AlarmSettingToServer
            (
                LSUIHandler.Inst.gameSettingData.enableEventAlramPush,
                LSUIHandler.Inst.gameSettingData.enableGameAlramPush,
                mAlramSubType == AlramSubType.MessageRecived   ? isEnable : LSUIHandler.Inst.gameSettingData.enable_Sub_MessageRecived,
                LSUIHandler.Inst.gameSettingData.enableHelpAlramPush,
                mAlramSubType == AlramSubType.RaidBossCall     ? isEnable : LSUIHandler.Inst.gameSettingData.enable_Sub_RaidBossCall,
                mAlramSubType == AlramSubType.FriendHelp       ? isEnable : LSUIHandler.Inst.gameSettingData.enable_Sub_FriendHelp,  
                delegate(object result)
                {
                    SceneManager.Inst.HideLoadingView();
                    // Only a null result applies the change locally; any other result leaves the
                    // buttons and the stored flag unchanged.
                    if (result == null)
                    {
                        // Moves to the next button, wrapping at the end; with two buttons, marker
                        // 0 becomes 1 and 1 becomes 0.
                        ToggleButton((button.marker + 1) % ToggleButtons.Length, ToggleButtons);
                        SetEnable(isEnable);
                        // SetEnable runs first so that SaveData persists the updated flag.
                        LSUIHandler.Inst.SaveData();
                    }
                }
            );
        }else{
            // Local-only types apply the same switch, flag update and save without waiting on the
            // server.
            ToggleButton((button.marker + 1) % ToggleButtons.Length, ToggleButtons);
            SetEnable(isEnable);
            LSUIHandler.Inst.SaveData();
        }
    }
    
    
    /// <summary>
    /// Decides whether a tap needs the server: the nine local reminder types return false, while
    /// the three types sent to the server, plus any type with no case here, return true.
    /// </summary>
    bool IsServerSave()
    {
        switch(mAlramSubType)
        {
            case AlramSubType.AP_Charge:
            case AlramSubType.MP_Charge:
            case AlramSubType.PondForestFreeChange:
            case AlramSubType.AdvertiseFeedInit:
            case AlramSubType.JJLuckyDrawFree:
            case AlramSubType.FreeLuckyDraw:
            case AlramSubType.FeedDestroy:
            case AlramSubType.NotExplore:
            case AlramSubType.ExploreComplete:
                return false;
                
            case AlramSubType.MessageRecived:
            case AlramSubType.FriendHelp:
            case AlramSubType.RaidBossCall:
                return true;
                
            default:
                return true;
        }
    }
}
