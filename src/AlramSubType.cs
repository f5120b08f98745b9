using UnityEngine;

public enum AlramSubType
{
    AP_Charge,                    //행동력 회복 알림
    MP_Charge,                    //마력 회복 알림
	PondForestFreeChange,         //샘 또는 숲 무료 화율 변경
	AdvertiseFeedInit,
    JJLuckyDrawFree,
    FreeLuckyDraw,                //일일 무료 뽑기
    FeedDestroy,                  //피드 파괴
    NotExplore,
    ExploreComplete,
    MessageRecived,               //쪽지도착
    FriendHelp,
    RaidBossCall,
};
