/*
 * Holds PvP settings on one shared instance, which MakePvPSettingEx in __Datatable fills from the
 * PvP settings table's key/value pairs through AL.Util.GetFields. Unlike GameSettingEx there is no
 * Reset step, so each field holds exactly what the fill left there and nothing is computed from
 * other fields.
 */
using AL;

public partial class __Datatable
{
    public class PvPSettingEx : MemberToString
    {
        /// <summary>
        /// Created once at type initialization, and Inst always hands out this object, so a refill
        /// changes the values seen by every holder.
        /// </summary>
        static private PvPSettingEx _inst = new PvPSettingEx();
        static public PvPSettingEx Inst { get { return _inst; } }
        public int Sp_Sec = 0;  
        public float Ph_Hit_Rate_Base = 0f;
        public int Atk_Spd_Max = 0;
        public int Hidden_Enemy_Alter_Servant = 0;
        public int PvPServant_Ap_Max_Base = 0;
        public int PvPServant_Ap_Max_Up = 0;
        public int PvPServant_Ap_Bonus_Hour = 0;
        public int PvPServant_Ap_Cost = 0;
        public int PvPServantClass_Basic = 0;
        public int PvPServantClass_Change_DarkCrystal = 0;
        public int PvPServantClass_Max = 0;
        public int PvPServantClass_AddMax = 0;
        public int PvPServantClass_Add_DarkCrystal = 0;
        public int PvPServantClass_Add_Unit = 0;
        public int PvPServantClass_Enchant_SelectMax = 0;
        public int PvPRankReward_ReqBattleNum = 0;
        public int PvPServant_Ap_Max_Up_Level = 0;
        public int PvPServant_Level_Max = 0;
        /// <summary>
        /// Starts at 1, the only nonzero default in this class, so it reads 1 until the table fill
        /// assigns it; PvPOnService below starts at 0.
        /// </summary>
        public int PvPBattleOnService = 1;
        public int PvPRank_Elo_K = 0;
        public float BP_Rate_Atk_Spd = 0f;
        public float BP_Rate_Luk = 0f;
        public float BP_Rate_Hit_Rate = 0f;
        public float BP_Rate_Dg_Rate = 0f;
        public float BP_Rate_Ph_Atk = 0f;
        public float BP_Rate_Mg_Atk = 0f;
        public float BP_Rate_Ph_Def = 0f;
        public float BP_Rate_Mg_Def = 0f;
        public float BP_Rate_HP = 0f;
        public float BP_Rate_SpecialSkill_Atk = 0f;
        public int DarkCrystal_Purchase_Unit = 0;
        public int DarkCrystal_Purchase_Unit_Price = 0;
        public int DarkCrystal_Purchase_DailyMax = 0;
        public int PvP_Score_Basic = 0;
        public int PvPBattleList_Range = 0;
        public int PvPBattleList_SameEnemy_DailyMax = 0;
        public int PvPBattleList_Free_Reset_Sec = 0;
        public int PvPBattleList_Reset_DarkCrystalPrice = 0;
        public int PvPBattleList_Amount = 0;
        public int PvP_Season_Start = 0;
        public int PvP_PreSeason_Reward = 0;
        public float PvPWinRwd_DailyMax = 0f;
        public float PvPBattle_Quick_Mode_Double_Speed = 0f;
        public int PvPOnService = 0;
        public int PvPButton_Beta_Mark = 0;
    }
}
