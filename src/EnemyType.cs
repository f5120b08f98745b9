using UnityEngine;

public enum EnemyType
{
    Unknown = 0,        // 잘못된 데이터
    Irregular = 1,      // 일반 몹
    Boss = 2,           // 보스
    Exceptional = 3,    // 돌발
    Intruder = 4,       // 습격자
    RaidBoss = 5
};
