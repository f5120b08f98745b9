/*
 * Holds the club feature's settings as int fields on one shared instance. MakeClubSettingEx in
 * __Datatable fills it from the club settings table and then completes it with a recipe item
 * lookup.
 */
using AL;
public partial class __Datatable
{
    public class ClubSettingEx : MemberToString
    {
        static private ClubSettingEx _inst = new ClubSettingEx();
        static public ClubSettingEx Inst { get { return _inst; } }
        public int ClubOpenLV = 0;
        /// <summary>
        /// MakeClubSettingEx replaces this with the Item_ID of the recipe keyed by
        /// ClubOpenItem_RecipeID, but only when dtRecipe has that key.
        /// </summary>
        public int ClubOpenItemID = 0;
        public int ClubMemberMax = 0;
        public int ClubInviteMax_User = 0;
        public int ClubApplyMax_Guild = 0;
        public int RankingPeriod = 0;
        public int ClubPoint_Enter = 0;
        public int ClubPoint_Enter_DailyLimit = 0;
        public int ClubPoint_Write = 0;
        public int ClubPoint_Write_DailyLimit = 0;
        public int ClubOpenItem_RecipeID = 0;
        public int ClubInfoRefreshSec = 0;
        public int ClubBoardShowTitleLength = 0;
        public int ClubRwdDay = 0;
        public int ClubDefaultEmblemMark = 0;
        public int ClubDefaultEmblemFlag = 0;
        public int ClubDefaultEmblemFrame = 0;
        public int BonusCircleRwdPointUnit = 0;
        public int BonusCircleRwdPointMin = 0;
        public int BonusCircleMaxCount = 0;
        public int ClubRankRwdHurdleMax = 0;
        public int AllRankRwdIndex = 0;
        public int ClubManagerMaxCount = 0;
        public int ClubMinPointSettingDay = 0;
        public int StudentCouncilRwdPointUnit = 0;
        public int StudentCouncilRwdPointMin = 0;
        public int StudentCouncilMaxCount = 0;
        public int StudentCouncilFirstRwdPoint = 0;
        /// <summary>
        /// Steps back one day with wraparound, so 3 gives 2 and 0 gives 6; any negative result
        /// becomes 6.
        /// </summary>
        public int GetClubRwdDayBeforeOneDay()
        {
            int result = ClubRwdDay - 1;
            if (result < 0) result = 6;
            return result;
        }
    }
}
