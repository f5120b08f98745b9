/*
 * Holds eight achievement identifiers as string constants. Each value is its field name
 * upper-cased, with the leading "achievement_" replaced by "ACHIEVEMENT_ID_", as in
 * achievement_level_50 and "ACHIEVEMENT_ID_LEVEL_50".
 */
using UnityEngine;

public static class GPGSResourcesDefinition
{
    // 업적
    public const string achievement_finish_domo_lecture = "ACHIEVEMENT_ID_FINISH_DOMO_LECTURE";
    public const string achievement_first_explore = "ACHIEVEMENT_ID_FIRST_EXPLORE";
    public const string achievement_get_rare_card = "ACHIEVEMENT_ID_GET_RARE_CARD";
    public const string achievement_get_srare_card = "ACHIEVEMENT_ID_GET_SRARE_CARD";
    public const string achievement_join_club = "ACHIEVEMENT_ID_JOIN_CLUB";
    public const string achievement_level_50 = "ACHIEVEMENT_ID_LEVEL_50";
    public const string achievement_level_100 = "ACHIEVEMENT_ID_LEVEL_100";
    public const string achievement_make_first_friend = "ACHIEVEMENT_ID_MAKE_FIRST_FRIEND";
}
