/*
 * Holds mate feature settings on one shared instance whose fields start at zero or null.
 * MakeMateSettingEx in __Datatable fills them from the mate settings table's key/value pairs
 * through AL.Util.GetFields, and no values are derived afterwards.
 */
using AL;

public partial class __Datatable
{
    public class MateSettingEx : MemberToString
    {
        static private MateSettingEx _inst = new MateSettingEx();
        static public MateSettingEx Inst { get { return _inst; } }
        public int FreeMateMax = 0;
        public int PaidMateMax = 0;
        public int MatePerQuestBoard = 0;
        public int ActionIntervalMinute = 0;
        public int FreeMateItem = 0;
        public int PaidMateItem = 0;
        public int MateRewardItemId = 0;
        public int DialogueRewardCount = 0;
        public int QuestRewardCount = 0;
        public int RewardGiftCount = 0;
        public string QuestDeleteItemType = null;
        public int QuestDeletePrice = 0;
        public int ConIdIntervalMinute = 0;
        public int FreeMateItemShopId = 0;
        public int PaidMateItemShopId = 0;
    }
}
