/*
 * Numbers the settings tabs and nine settings from 0; the settings run in tab order: sound,
 * common, then push.
 */
using UnityEngine;

public enum GameSettingTapType
{
    Common = 0,
    Sound,
    Push,
};

public enum GameSettingType
{
    Bgm = 0,
    Se,
    Voice,
    ChargeFeedAlram,    //Common
    HelpFeedAlram,
    GameAlarm,
    PushVibrate,     //Push 셋팅
    InGameVibrate,
    EventPushAlram,
};
