/*
 * Builds derived lookup structures from the raw tables held by the base datatable class. The
 * setting methods copy each settings table's key/value pairs into a Hashtable and pass it to
 * AL.Util.GetFields to fill the matching singleton. The other Make methods regroup rows into keyed
 * collections: lessons, servants joined from arousal and type rows, per-rarity caps, bosses,
 * recipe items, mission windows, club rank rewards, voices and story servant lists. Each of those
 * clears its target before filling it. MakeServantLevelInformation has to run before MakeServant,
 * whose level cap lookup reads its result.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
public partial class __Datatable : _Datatable
{
    /// <summary>
    /// Lesson rows grouped by LessonType, where each group resolves grade and then level.
    /// </summary>
    public Dictionary<int, LessonContentsByType>      dtLessonContentByType   = new Dictionary<int, LessonContentsByType>();
    /// <summary>
    /// Built by MakeServant and keyed by the arousal row ID, not the type ID.
    /// </summary>
    public Dictionary<int, Servant>                   dtServant               = new Dictionary<int, Servant>();
    public Dictionary<int, ServantLevelInformation>   dtServantLevelInformation = new Dictionary<int, ServantLevelInformation>();   
    /// <summary>
    /// Maps Type, then LV, to the Boss row; a later row with the same pair replaces the earlier
    /// one.
    /// </summary>
    public Dictionary<int, Dictionary<int, Boss>>     dtBossStatus            = new Dictionary<int, Dictionary<int, Boss>>();
    public HashSet<int>                               dtRecipeItemIDSet      = new HashSet<int>();    
    /// <summary>
    /// Holds only missions with MissionType 1, keyed by mission ID, with start and end in epoch
    /// milliseconds.
    /// </summary>
    public Dictionary<int, CollectMissionEvent>       dtCollectMissionEvent   = new Dictionary<int, CollectMissionEvent>();
    /// <summary>
    /// Maps each ClubRankRwdID to the IDs of its reward rows, in the order dtClubRankRwd enumerates
    /// them.
    /// </summary>
    public Dictionary<int, List<int>>                 dtClubRankInformation   = new Dictionary<int, List<int>>();
    public Dictionary<int, Voice>                     dtVoice                 = new Dictionary<int, Voice>();
    /// <summary>
    /// Keyed by story ID, which is a story row ID rounded down to a multiple of 1000.
    /// </summary>
    public Dictionary<int, StorytextList>             dtStoryServantList      = new Dictionary<int, StorytextList>();    
    public void MakeGameSettingEx()
    {
        var gameSettingHash = new System.Collections.Hashtable();
        // Hashtable.Add throws on a repeated key, so each table key may appear only once.
        AL.Util.ForEach(dtGameSetting, (k, v) => {
            gameSettingHash.Add(k, v.Value);
        });
        AL.Util.GetFields(GameSettingEx.Inst, gameSettingHash);
        // Reset must follow GetFields because it derives the millisecond, list and text fields
        // from the values just filled.
        GameSettingEx.Inst.Reset();
    }

    /// <summary>
    /// Fills the PvP singleton the same way, with no derived step afterwards.
    /// </summary>
    public void MakePvPSettingEx()
    {
        var settingHash = new System.Collections.Hashtable();
        AL.Util.ForEach(dtPvPSetting, (k, v) => {
            settingHash.Add(k, v.Value);
        });
        AL.Util.GetFields(PvPSettingEx.Inst, settingHash);
    }

    public void MakeMateSettingEx()
    {
        var mateSettingHash = new System.Collections.Hashtable();
        AL.Util.ForEach(dtMateSetting, (k, v) => {
            mateSettingHash.Add(k, v.Value);
        });
        AL.Util.GetFields(MateSettingEx.Inst, mateSettingHash);
    }

    public void MakeClubSettingEx()
    {
        var clubSettingHash = new System.Collections.Hashtable();
        AL.Util.ForEach(dtClubSetting, (k, v) =>
        {
            clubSettingHash.Add(k, v.Value);
        });
        AL.Util.GetFields(ClubSettingEx.Inst, clubSettingHash);
        // The open item id is overwritten only when dtRecipe has the configured recipe key;
        // otherwise ClubOpenItemID keeps its earlier value.
        if (dtRecipe.ContainsKey(ClubSettingEx.Inst.ClubOpenItem_RecipeID))
        {
            ClubSettingEx.Inst.ClubOpenItemID = dtRecipe[ClubSettingEx.Inst.ClubOpenItem_RecipeID].Item_ID;
        }
    }
    /// <summary>
    /// Groups lessons by type, then grade, then level; a later row with the same three keys
    /// replaces the earlier one.
    /// </summary>
    public void MakeLessonContentsByType()
    {
        dtLessonContentByType.Clear();
        foreach (LessonContents lesson in dtLessonContents)
        {
            if(dtLessonContentByType.ContainsKey(lesson.LessonType) == false)
            { 
                dtLessonContentByType.Add(lesson.LessonType, new LessonContentsByType());
            }
            dtLessonContentByType[lesson.LessonType].SetLessonContents(lesson);
        }
    }

    /// <summary>
    /// Joins each arousal row with its type row into a Servant keyed by the arousal ID. It reads
    /// dtServantLevelInformation and Datatable.Inst.dtSkillUpCost, so both must be filled first.
    /// </summary>
    public void MakeServant()
    {
        dtServant.Clear();
        foreach (var pair in dtServantArousal)
        {
            // Integer division drops the last digit, so arousal ID 12345 belongs to type 12340.
            int typeID = pair.Value.ID / 10 * 10;      
           
            // An arousal row with no matching type row produces no Servant.
            if (false == dtServantType.ContainsKey(typeID)) continue;

            var servantInfo = new Servant();

            servantInfo.typeID                  = typeID;
            servantInfo.ID                      = pair.Value.ID;
            servantInfo.ServantBookIDX          = pair.Value.IDX;
            servantInfo.BattleImage             = pair.Value.BattleImage;
            servantInfo.CardImage               = pair.Value.CardImage;
            servantInfo.ThumbImage              = pair.Value.ThumbImage;

            servantInfo.type                    = dtServantType[servantInfo.typeID].Type;
            servantInfo.AlbumNumber             = dtServantType[servantInfo.typeID].AlbumNum;
            servantInfo.ServantMaxLvBookIDX     = dtServantType[servantInfo.typeID].IDX;
            servantInfo.Card_Rarity             = dtServantType[servantInfo.typeID].Card_Rarity;
            servantInfo.BaseServantExp          = dtServantType[servantInfo.typeID].BaseServantExp;
            servantInfo.Card_ATK_Min            = dtServantType[servantInfo.typeID].Card_ATK_Min;
            servantInfo.Card_ATK_Max            = dtServantType[servantInfo.typeID].Card_ATK_Max;
            servantInfo.Card_HP_Min             = dtServantType[servantInfo.typeID].Card_HP_Min;
            servantInfo.Card_HP_Max             = dtServantType[servantInfo.typeID].Card_HP_Max;
            servantInfo.Skill                   = dtServantType[servantInfo.typeID].Skill;
            servantInfo.Attribute               = dtServantType[servantInfo.typeID].Attribute;
            servantInfo.MaxSkillLevel           = GetServantMaxSkillLevel(servantInfo.Attribute, servantInfo.Skill);

            // The fallback passed here is the new Servant's own Card_MaxLV, which is still 0, so a
            // rarity missing from the level table gives a cap of 0.
            servantInfo.Card_MaxLV              = GetServantMaxLevel(servantInfo.Card_Rarity, servantInfo.Card_MaxLV);
            // Assigned through the indexer, so a repeated arousal ID replaces the earlier Servant
            // instead of throwing.
            dtServant[servantInfo.ID] = servantInfo;
        }
    }
    /// <summary>
    /// A skill-up row applies when its Attribute matches or is -1 and its SkillID matches or is -1.
    /// Matching rows are sorted by SkillGrade descending, and the highest grade plus one is
    /// returned, so grades 0, 1 and 4 give 5. With no matching row the result is 1.
    /// </summary>
    int GetServantMaxSkillLevel(int attribute, int skillID)
    {
        List<SkillUpCost> skillUpCosts = Datatable.Inst.dtSkillUpCost.FindAll(obj => {
            if (obj.Attribute == attribute && obj.SkillID == skillID) return true;
            if (obj.Attribute == -1 && obj.SkillID == skillID) return true;
            if (obj.Attribute == attribute && obj.SkillID == -1) return true;
            if (obj.Attribute == -1 && obj.SkillID == -1) return true;

            return false;
        });
        
        if (skillUpCosts.Count > 0)
        {
            skillUpCosts.Sort((SkillUpCost x, SkillUpCost y) =>
            {
                if (x.SkillGrade > y.SkillGrade)
                {
                    return -1;
                }
                else if (x.SkillGrade < y.SkillGrade)
                {
                    return 1;
                }
                return 0;
            });

            return skillUpCosts[0].SkillGrade + 1;
        }

        return 1;
    }

    /// <summary>
    /// Returns the rarity's MaxLevel when MakeServantLevelInformation recorded that rarity,
    /// otherwise the caller's default.
    /// </summary>
    int GetServantMaxLevel(int rarity, int defaultValue)
    {
        if(dtServantLevelInformation.ContainsKey(rarity))
        {
            return dtServantLevelInformation[rarity].MaxLevel;
        }
        return defaultValue;
    }
    /// <summary>
    /// Folds the level rows per rarity. The first row creates the entry; after that, MaxFusion
    /// becomes the largest ReqCard, MaxLevel the largest LevelMax and arousalLevel1 the smallest.
    /// MaxLevelList gains a LevelMax only when it beats the running maximum, so rows 30, 20 and 50
    /// give a list of 30 and 50, MaxLevel 50 and arousalLevel1 20.
    /// </summary>
    public void MakeServantLevelInformation()
    {
        dtServantLevelInformation.Clear();
        foreach (var item in dtServantLV)
        {
            if (dtServantLevelInformation.ContainsKey(item.Rarity) == false)
                dtServantLevelInformation[item.Rarity] = new ServantLevelInformation(item.Rarity, item.ReqCard, item.LevelMax);

            if (dtServantLevelInformation[item.Rarity].MaxFusion < item.ReqCard)
                dtServantLevelInformation[item.Rarity].MaxFusion = item.ReqCard;

            if (dtServantLevelInformation[item.Rarity].MaxLevel < item.LevelMax)
            {
                dtServantLevelInformation[item.Rarity].MaxLevel = item.LevelMax;
                dtServantLevelInformation[item.Rarity].MaxLevelList.Add(item.LevelMax);
            }

            if (dtServantLevelInformation[item.Rarity].arousalLevel1 > item.LevelMax)
                dtServantLevelInformation[item.Rarity].arousalLevel1 = item.LevelMax;            
        }

        foreach(var item in dtServantLevelInformation)
        {
            if(item.Value.MaxLevelList != null)
                item.Value.MaxLevelList.Sort();
        }
    }

    public void MakeBossStat()
    {
        dtBossStatus.Clear();
        foreach (Boss item in dtBoss)
        {
            if( dtBossStatus.ContainsKey( item.Type ) == false)
            {
                dtBossStatus[item.Type]  = new Dictionary<int, Boss>();
            }
            dtBossStatus[item.Type][item.LV] = item;
        }
    }    
    
    public void MakeRecipeItemIDList()
    {
        dtRecipeItemIDSet.Clear();
        foreach(Recipe recipe in dtRecipe.Values)
        {
            dtRecipeItemIDSet.Add(recipe.Item_ID);
        }
    }
    public void MakeCollectMissionEvent()
    {
        dtCollectMissionEvent.Clear();
        foreach (var mission in dtCollectMission.Values)
        {
            // Missions of any other type get no event.
            if(mission.MissionType != 1) { continue; }

            CollectMissionEvent collectMissionEvent = new CollectMissionEvent();
            collectMissionEvent.startTime = ConvertTime(mission.MissionStart);
            collectMissionEvent.endTime   = ConvertTime(mission.MissionEnd);
            // Dictionary.Add throws if two event missions share an ID.
            dtCollectMissionEvent.Add(mission.ID, collectMissionEvent);
        }
    }

    /// <summary>
    /// Parses the text with DateTime.Parse, which throws FormatException on text it cannot read. It
    /// returns the milliseconds since the base moment in the code, truncated by the cast. DateTime
    /// subtraction ignores Kind, so no time-zone offset is applied between the two values; a time
    /// exactly one day after the base gives 86400000.
    /// </summary>
    long ConvertTime(string sTime)
    {
        System.DateTime timespanStart = new System.DateTime(1970, 1, 1);
        System.DateTime startTime = System.DateTime.Parse( sTime );
        System.TimeSpan timeSpanStart = startTime - timespanStart;
        return (long)timeSpanStart.TotalMilliseconds;
    }

    /// <summary>
    /// Groups reward row IDs under their ClubRankRwdID and creates each list on first sight.
    /// </summary>
    public void MakeClubRankInformation()
    {
        dtClubRankInformation.Clear();
        foreach(var rankRwd in dtClubRankRwd.Values)
        {
            if (dtClubRankInformation.ContainsKey(rankRwd.ClubRankRwdID) == false)
                dtClubRankInformation.Add(rankRwd.ClubRankRwdID, new List<int>());

            dtClubRankInformation[rankRwd.ClubRankRwdID].Add(rankRwd.ID);
        }
    }

    /// <summary>
    /// Reads Datatable.Inst.dtServantVoice. The first row for a servant creates its Voice, whose
    /// constructor records that row, and later rows are appended, so no row is recorded twice.
    /// </summary>
    public void MakeVoice()
    {
        dtVoice.Clear();
        List<int> keyList = Datatable.Inst.dtServantVoice.Keys.ToList(); ;

        for (int i = 0; i < keyList.Count; i++)
        {
            ServantVoice servantVoice = Datatable.Inst.dtServantVoice[keyList[i]];
            if (dtVoice.ContainsKey(servantVoice.ServantID) == false)
            {
                dtVoice[servantVoice.ServantID] = new Voice(servantVoice);
            }
            else
            {
                dtVoice[servantVoice.ServantID].AddServantVoice(servantVoice);
            }
        }
    }

    /// <summary>
    /// Builds one StorytextList per story from story rows with ID 10000 or higher. Keys are sorted
    /// ascending, so rows are visited in ID order and each story's servant list follows that order.
    /// </summary>
    public void MakeStoryServantListAndVoiceIndexList()
    {
        dtStoryServantList.Clear();
        bool isAddStory = false;
        int tempInt = 0;
        int tempHeaderKey = -1;
        string[] strTempHeaderVoiceIndex = null;

        List<int> keyValue = Datatable.Inst.dtStoryText.Keys.ToList();
        keyValue.Sort(
            delegate (int key1, int key2)
            {
                if (key1 > key2) return 1;
                if (key1 < key2) return -1;
                return 0;
            }
        );

        for (int i = 0; i < keyValue.Count; i++)
        {
            // Cleared on every row, so only a header row, one whose ID is a multiple of 1000,
            // passes voice index entries to AddList; all other rows pass null and contribute
            // servants only.
            strTempHeaderVoiceIndex = null;
            if (dtStoryText[keyValue[i]].ID < 10000) { continue; }
            // Rounds the row ID down to its story, so 12034 belongs to story 12000.
            int storyID = dtStoryText[keyValue[i]].ID - (dtStoryText[keyValue[i]].ID % 1000);
            string[] tempStr = dtStoryText[keyValue[i]].Servant.Split(';');
            string[] actionList = DatatableManager.GetStoryActionDatas(dtStoryText[keyValue[i]].ID);
            if ((dtStoryText[keyValue[i]].ID % 1000) == 0)
            {
                for (int j = 0; j < actionList.Length; j++)
                {
                    if (actionList[j].StartsWith("VoiceIndex"))
                    {
                        // Drops the first 11 characters and the last one, then splits on commas,
                        // so "VoiceIndex(3.2,5)" yields "3.2" and "5". If several actions match,
                        // the last one wins.
                        strTempHeaderVoiceIndex = actionList[j].Substring(11, actionList[j].Length - 12).Split(',');
                    }
                }
            }
            for (int j = 0; j < tempStr.Length; j++)
            {
                tempInt = 0;
                // An unparsable token leaves 0, and a nonzero id is rounded down to tens, so 10235
                // becomes 10230. AddList skips id 0 but still records the voice entries.
                int.TryParse(tempStr[j], out tempInt);
                if (tempInt != 0)
                {
                    tempInt = tempInt - (tempInt % 10);
                }

                // Split always returns at least one token, so every visited row creates its story
                // entry even when the Servant text is empty.
                if (dtStoryServantList.ContainsKey(storyID))
                {
                    dtStoryServantList[storyID].AddList(tempInt, strTempHeaderVoiceIndex);
                }
                else
                {
                    dtStoryServantList[storyID] = new StorytextList();
                    dtStoryServantList[storyID].AddList(tempInt, strTempHeaderVoiceIndex);
                }
            }
        }
    }

	/// <summary>
	/// Turns each literal backslash-n pair in the multilingual texts into a real newline. The keys
	/// are copied first so values can be reassigned while looping.
	/// </summary>
	public void ConvertML()
	{
        string newLineStr = new string('\n', 1);

        List<string> keyList = new List<string>(dtML.Keys);

		for ( int i = 0; i < keyList.Count; ++i )
		{
            dtML[keyList[i]] = dtML[keyList[i]].Replace("\\n", newLineStr);
		}
    }

    /// <summary>
    /// A two-level lookup from grade to level to a LessonContents row; a missing key at either
    /// level returns null.
    /// </summary>
    public class LessonContentsByType
    {
        class LessonContentsByGrade
        {
            Dictionary<int, LessonContents> _lessonContentByLevelDictionary = new Dictionary<int, LessonContents>();


            public LessonContents GetLessonContents(int lessonLevel)
            {
                if (_lessonContentByLevelDictionary.ContainsKey(lessonLevel) == true)
                {
                    return _lessonContentByLevelDictionary[lessonLevel];
                }
                return null;
            }

            public void SetLessonContents(LessonContents lessonContent)
            {
                _lessonContentByLevelDictionary[lessonContent.Level] = lessonContent;
            }
        }

        Dictionary<int, LessonContentsByGrade> _lessonContentByGradeDictionary = new Dictionary<int, LessonContentsByGrade>();

        
        public LessonContents GetLessonContent(int lessonGrade, int lessonLevel)
        {
            if (_lessonContentByGradeDictionary.ContainsKey(lessonGrade)==true)
            {
                return _lessonContentByGradeDictionary[lessonGrade].GetLessonContents(lessonLevel);
            }
            return null;
        }


        /// <summary>
        /// Creates the grade bucket on first use; within a grade, a later row with the same Level
        /// replaces the earlier one.
        /// </summary>
        public void SetLessonContents(LessonContents lessonContent)
        {
            if (_lessonContentByGradeDictionary.ContainsKey(lessonContent.Grade)==false)
            {
                _lessonContentByGradeDictionary.Add(lessonContent.Grade, new LessonContentsByType.LessonContentsByGrade());
            }
            _lessonContentByGradeDictionary[lessonContent.Grade].SetLessonContents(lessonContent);
        }
    }

    /// <summary>
    /// Combines one arousal row with its type row; MakeServant computes Card_MaxLV and
    /// MaxSkillLevel.
    /// </summary>
    public class Servant
    {
        public int         ID;
        public int         typeID;
        public int         type;
        public int         AlbumNumber;
        public int         ServantBookIDX;
        public int         ServantMaxLvBookIDX;
        public int         Card_Rarity;
        public int         BaseServantExp;
        public int         Card_MP;
        public int         Card_MaxLV;
        public int         Card_HP_Min;
        public int         Card_ATK_Min;
        public int         Card_HP_Max;
        public int         Card_ATK_Max;
        public int         Skill;
        public int         Attribute;
        public int         MaxSkillLevel = 1;

        public string      BattleImage = string.Empty;
        public string      CardImage = string.Empty;
        public string      ThumbImage = string.Empty;

        /// <summary>
        /// Looked up by typeID, so all arousal variants of one type share a name.
        /// </summary>
        public string Name
        {
            get { return Datatable.Inst.GetML(typeof(ServantType), "Name", typeID.ToString()); }
        }
    }

    /// <summary>
    /// Per-rarity caps. arousalLevel1 starts high so that the smallest LevelMax replaces it, and
    /// arousalLevel2 reads MaxLevel.
    /// </summary>
    public class ServantLevelInformation
    {
        public int              Rarity;
        public List<int>        MaxLevelList;
        public int              MaxLevel;
        public int              MaxFusion;        

        /// <summary>
        /// 1차 각성 레벨 가져오기
        /// </summary>
        public int              arousalLevel1 = 99999;

        /// <summary>
        /// 2차 각성 레벨 가져오기
        /// </summary>
        public int              arousalLevel2
        {
            get
            {
                return MaxLevel;
            }
        }

        /// <summary>
        /// Seeds MaxLevelList with the first row's cap, so later rows only add higher ones.
        /// </summary>
        public ServantLevelInformation(int _rarity, int _fusion, int _levelMax)
        {
            Rarity          = _rarity;
            MaxFusion       = _fusion;
            MaxLevel        = _levelMax;
            MaxLevelList    = new List<int>();
            MaxLevelList.Add(_levelMax);
        }
    }

    public class CollectMissionEvent
    {
        public long startTime;
        public long endTime;
    }

    public class Voice
    {
        public int idServant;
        public Dictionary<VoiceType, List<int>> idVoices = new Dictionary<VoiceType, List<int>>();

        /// <summary>
        /// All six lists are created before the first row is added, so AddServantVoice can index
        /// any handled type without a missing key.
        /// </summary>
        public Voice(ServantVoice servantVoice)
        {
            idServant = servantVoice.ServantID;
            idVoices.Add(VoiceType.Get, new List<int>());
            idVoices.Add(VoiceType.Skill, new List<int>());
            idVoices.Add(VoiceType.Lose, new List<int>());
            idVoices.Add(VoiceType.Win, new List<int>());
            idVoices.Add(VoiceType.Attack, new List<int>());
            idVoices.Add(VoiceType.Shot, new List<int>());

            AddServantVoice(servantVoice);
        }

        /// <summary>
        /// SituationType 0 to 5 map to Get, Skill, Lose, Win, Attack and Shot; any other value is
        /// dropped silently.
        /// </summary>
        public void AddServantVoice(ServantVoice servantVoice)
        {
            switch(servantVoice.SituationType)
            {
                case 0:
                    idVoices[VoiceType.Get].Add(servantVoice.ID);
                    break;
                case 1:
                    idVoices[VoiceType.Skill].Add(servantVoice.ID);
                    break;
                case 2:
                    idVoices[VoiceType.Lose].Add(servantVoice.ID);
                    break;
                case 3:
                    idVoices[VoiceType.Win].Add(servantVoice.ID);
                    break;
                case 4:
                    idVoices[VoiceType.Attack].Add(servantVoice.ID);
                    break;
                case 5:
                    idVoices[VoiceType.Shot].Add(servantVoice.ID);
                    break;
            }
        }

        /// <summary>
        /// True only when a stored id is still present in Datatable.Inst.dtServantVoice, so ids
        /// missing there do not count.
        /// </summary>
        public bool IsExistServantVoice(VoiceType voiceType)
        {
            if (!idVoices.ContainsKey(voiceType)) return false;
            var list = idVoices[voiceType];
            for (int i = 0; i < list.Count; i++)
            {
                int idAdv = list[i];
                if (Datatable.Inst.dtServantVoice.ContainsKey(idAdv)) return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the rows in the order their ids were added, skipping ids missing from
        /// Datatable.Inst.dtServantVoice.
        /// </summary>
        public List<ServantVoice> GetServantVoice(VoiceType voiceType)
        {
            List<ServantVoice> list = new List<ServantVoice>();
            var idAdvs = idVoices[voiceType];
            for (int i = 0; i < idAdvs.Count; i++)
            {
                int idAdv = idAdvs[i];
                if (Datatable.Inst.dtServantVoice.ContainsKey(idAdv))
                {
                    list.Add(Datatable.Inst.dtServantVoice[idAdv]);
                }                
            }
            return list;
        }
    }
    public class StorytextList
    {
        public List<int> _servantIdList = new List<int>();
        public Dictionary<int, int> dtServantVoiceIndex = new Dictionary<int, int>();
        /// <summary>
        /// Adds a nonzero servant id once, then splits each voice entry on dots. "h" records header
        /// h with index 0, "h.v" records index v, and any other shape is ignored. The first value
        /// stored for a header is kept, so "3.2", "5" and "3.7" give 3 to 2 and 5 to 0.
        /// </summary>
        public void AddList(int servantId, string[] voiceValue)
        {
            int tempHeader = -1;
            int tempVoiceindex = -1;

            if (!_servantIdList.Contains(servantId) && servantId != 0)
            {
                _servantIdList.Add(servantId);
            }

            if (voiceValue == null)
            {
                return;
            }

            for (int i = 0; i < voiceValue.Length; i++)
            {
                string[] tempStr = voiceValue[i].Split('.');
                switch (tempStr.Length)
                {
                    case 0:
                        break;
                    case 1:
                        if (!int.TryParse(tempStr[0], out tempHeader)) tempHeader = -1;

                        if (tempHeader == -1) break;

                        if (!dtServantVoiceIndex.ContainsKey(tempHeader))
                        {
                            dtServantVoiceIndex[tempHeader] = 0;
                        }
                        break;
                    case 2:
                        // A header that fails to parse, or parses as -1, is skipped. An unreadable
                        // index becomes 0 because TryParse sets its output to 0 on failure.
                        if (!int.TryParse(tempStr[0], out tempHeader)) tempHeader = -1;
                        int.TryParse(tempStr[1], out tempVoiceindex);

                        if (tempHeader == -1) break;

                        if (!dtServantVoiceIndex.ContainsKey(tempHeader))
                        {
                            dtServantVoiceIndex[tempHeader] = tempVoiceindex;
                        }
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
