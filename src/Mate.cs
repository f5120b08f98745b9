/*
 * Drives a companion "mate" character's reactions to player actions. LoadMate checks tutorial
 * state, a live linked mate, a content id and per-action cooldowns kept in client data, then asks
 * the server for a reaction through FixMateReactionApi or RondomMateReactionApi. On success,
 * ReactionID updates cooldowns and branches on the reaction type into a dialogue line, quest
 * generation or a buff reward popup, while rewardShow runs one second later to float a cookie
 * reward. Quest generation runs a fixed chain of private steps that set three shared fields before
 * the clear values are filled, so those steps must run in that order. Only the first instance is
 * kept as the static Inst; later copies destroy their GameObject.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scene component whose serialized references are assigned in the inspector; the methods below
/// dereference them without null checks.
/// </summary>
public class Mate : MonoBehaviour {
    // Mate UISlicedImageView
    [SerializeField]
    UISlicedImageView mateDialogueBoxView;
    [SerializeField]
    UIView mateGuideObject;

    // Mate Buff Popup
    [SerializeField]
    public MateSlice mateslice;
    /// <summary>
    /// Every line the mate speaks goes through CallFixMate on this manager, including fallback and
    /// server-error lines chosen by numeric dialogue id.
    /// </summary>
    [SerializeField] 
    private MateDialogueManager mateDialogueManager;
    /// <summary>
    /// Opened by ShowBuffActivePopup with _rewardId, _payType and _hideBuffActivePopupDelegate,
    /// which must be set before the dialogue that triggers it ends.
    /// </summary>
    [SerializeField]
    public MateActionBuffPopup mateActionBuffPopup;
    /// <summary>
    /// Serialized popup reference; no method here reads it.
    /// </summary>
    [SerializeField]
    public BattleRewardItem itempopupView;
    /// <summary>
    /// Shown by MateQuestGenPopup with a quest record and its description text.
    /// </summary>
    [SerializeField]
    public MateQuestGenPopup mateQuestGenPopup; 

    /// <summary>
    /// rewardShow instantiates this prefab under cookieCountPositionObj and destroys each copy when
    /// its rise animation ends.
    /// </summary>
    [SerializeField] public GameObject cookieItemPrefab;
    [SerializeField] public GameObject cookieCountPositionObj;

    // 고정값
    const string cookieImageName = "cookie_plus0";

    /// <summary>
    /// Holds the last reward from the most recent successful reaction or quest-clear response;
    /// rewardShow reads it one second later, and the animation end callback sets it to null.
    /// </summary>
    private LSHandler.Reward _mateReward = new LSHandler.Reward();

    /// <summary>
    /// Set by both reaction API methods before their request; ReactionID uses it as the key into
    /// dtMateReaction, so it must hold the requested reaction id by the time the server callback
    /// runs.
    /// </summary>
    public int mateReactionId;
    public int mateId;

    /// <summary>
    /// _rewardId and _payType are inputs for ShowBuffActivePopup, set either by the Reward branch
    /// of ReactionID (pay type 1) or by ShowDialogueByRewardId.
    /// </summary>
    public int _rewardId;
    public int _payType;

    // Mate 모자른 값 얻어오기 위해서
    public int _mateFondForestCount;

    /// <summary>
    /// Callback handed to the buff popup when it closes; ShowDialogueByQuestId sets it to null so a
    /// quest-clear flow does not reuse a previous reward's callback.
    /// </summary>
    private System.Action _hideBuffActivePopupDelegate;
    private System.Action<int> _removeCellDelegate;

    /// <summary>
    /// The server's mateReactionType integer is cast to this enum in ReactionID; Dialogue (1) is
    /// also compared against the Type column of dtMateReward.
    /// </summary>
    public enum ReactionType
    {
        None,
        Dialogue,
        Quest,
        Reward
    }

    /// <summary>
    /// Random quests need only value0 rolled from the table range; CustomQuest also needs value1
    /// derived from player state.
    /// </summary>
    public enum QuestGenType
    {
        Random,
        CustomQuest
    }
    
    /// <summary>
    /// Spot is pinned to 4, so no member has the value 3 and the members after Spot run from 5 to
    /// 9; the code compares these values only by name.
    /// </summary>
    public enum QuestSubGenType
    {
        None,
        Lv,
        Lesson,
        Spot = 4,
        EnemyServant,
        MyServant,
        Item,
        ElectionPeriod,
        ServantChange
    }

    /// <summary>
    /// The generation chain communicates through these fields: QuestGenProcess sets _questGenType,
    /// QuestSubTypeGenProcess sets _questSubGenType, and QuestGen reads _questSubGenType after the
    /// chain returns.
    /// </summary>
    private QuestGenType _questGenType;
    private QuestSubGenType _questSubGenType;

    public enum QuestCheckType
    {
        OneValue,
        TwoValue
    }
    /// <summary>
    /// Chosen from _questGenType in QuestValueCountProcess and used by QuestValueFixProcess to
    /// decide whether value1 is filled.
    /// </summary>
    private QuestCheckType _questCheckValueCount;

    /// <summary>
    /// Set by the first instance to wake; read through Inst.
    /// </summary>
    static Mate _inst;
    private Vector3 XscreenScale = new Vector3(1, 0.83f, 1);

    /// <summary>
    /// Null until some instance's Awake has run, so callers from other objects' Awake may see null
    /// depending on script order.
    /// </summary>
    public static Mate Inst {
        get {
            return _inst;
        }
    }

    /// <summary>
    /// The first instance registers itself; any later instance destroys its whole GameObject,
    /// including any other components on it.
    /// </summary>
    void Awake() {
        if (_inst == null) {
            CustomInit();
        } else {
            Destroy(this.gameObject);
        }
    }

    void CustomInit() {
        _inst = this;
    }

    /// <summary>
    /// Builds a mate quest and sends it to the server. value0 starts at 1 and value1 at 0. The
    /// generation chain rewrites them and may also replace the type id with a one-value fallback,
    /// so the request and the saved record use _questTypeID rather than questTypeID.
    /// </summary>
    void QuestGen(int questTypeID, int mateId, System.Action reactionEndDelegate = null) {
        var dialogueId = 0;
        // Looked up again inside the callback with the possibly replaced type id; this first value
        // is not used.
        dialogueId = Datatable.Inst.dtMateQuest[questTypeID].QuestDialogueID;
        
        int value0 = 1;
        int value1 = 0; 
        int _questTypeID = questTypeID;
        QuestGenProcess(ref _questTypeID, ref value0, ref value1);
        // An Item quest with value1 still 0 means no requestable item was found, so dialogue 76 is
        // spoken by a randomly chosen linked mate instead of mateId, and no request is sent.
        if(_questSubGenType == QuestSubGenType.Item && value1 == 0) {
            mateDialogueManager.CallFixMate(76, Inst.GetMateIdRandom(), reactionEndDelegate);
            return;
        }
        
        // The loading view is hidden at the start of the callback on both success and failure.
        SceneManager.Inst.ShowLoadingView();
        // A null callback argument means success; otherwise it is a server error string that is
        // turned into display text and shown in an alert.
        LSHandler.Inst.doMateQuestCreate(_questTypeID, mateId, value0, value1, (object callback) => {
            SceneManager.Inst.HideLoadingView();

            // Quest Save_Data
            LSHandler.MateQuest mateQuest = new LSHandler.MateQuest();             
            // The record carries the final type id and clear values so the dialogue manager can
            // present the quest that was actually created.
            mateQuest.iType = _questTypeID;
            mateQuest.idMate = mateId;
                        
            mateQuest.iClearValue0 = value0;
            mateQuest.iClearValue1 = value1;

            if (callback == null)
            {
                // On success the creation dialogue comes from the row of the final type id, so a
                // fallback quest uses its own dialogue.
                dialogueId = Datatable.Inst.dtMateQuest[_questTypeID].QuestDialogueID;
                mateDialogueManager.CallFixMate(dialogueId, mateId, reactionEndDelegate, mateQuest);
            }
            else
            {
                SSAlertView.ShowConfirmAlertView(DatatableManager.GetServerErrorText((string)callback));
            }
            

        });
    }

    /// <summary>
    /// First step of the chain. It sorts type ids into Random or CustomQuest; for example, 61 gives
    /// CustomQuest and 13 gives Random. Ids in neither list default to Random.
    /// </summary>
    void QuestGenProcess(ref int questTypeId, ref int value0, ref int value1)
    {
        // 무조건 로직으로 생성 해야 하는것.
        switch (questTypeId)
        {
            // Fund Forest
            case 41: case 47: case 48: case 49: case 50: case 51: case 53: case 55: case 57: case 58: case 59:
            // Return Library
            case 23: case 21: case 31: case 11: case 12: case 13: case 14: case 15: case 17: case 18: case 19: case 20:
                _questGenType = QuestGenType.Random;
                break;

            // These ten ids are the ones that need a second value built from player state, and
            // each has its own sub type in the next step.
            case 42: case 43: case 52: case 54: case 56: case 60: case 61: case 16: case 22: case 32:
                // 커스텀 퀘스트 생성, value0, value1 모두 팀 규칙에 맞게 패치 해야 함.
                _questGenType = QuestGenType.CustomQuest;
                break;

            default:  
                _questGenType = QuestGenType.Random;
                break;
        }

        QuestSubTypeGenProcess(ref questTypeId, ref value0, ref value1);
    }

    /// <summary>
    /// Second step of the chain. It maps a type id to the source of value1; every Random id, and
    /// any unlisted id, maps to None. For example, 22 maps to Lesson and 61 maps to Item.
    /// </summary>
    void QuestSubTypeGenProcess(ref int questTypeId, ref int value0, ref int value1) {
        switch (questTypeId)
        {
            case 41: case 47: case 48: case 49: case 50: case 51: case 53: case 55: case 57: case 58: case 59:
                // 로직으로 value0 인타 생성
                _questSubGenType = QuestSubGenType.None;
                break;
            case 13: case 23: case 21: case 11: case 12: case 14: case 15: case 17: case 18: case 19: case 20: case 31:
                // 로직으로 value0 인타 생성
                _questSubGenType = QuestSubGenType.None;
                break;
            case 16:
                _questSubGenType = QuestSubGenType.Lv;
                break;
            case 22:
                _questSubGenType = QuestSubGenType.Lesson;
                break;
            case 32:
                _questSubGenType = QuestSubGenType.Spot;
                break;
            case 42: case 43:
                _questSubGenType = QuestSubGenType.EnemyServant;
                break;
            case 52: case 56:
                _questSubGenType = QuestSubGenType.MyServant;
                break;
            case 61: // value1 : 아이템인타 생성
                _questSubGenType = QuestSubGenType.Item;
                break;
            case 60:
                _questSubGenType = QuestSubGenType.ElectionPeriod;
                break;
            case 54:
                _questSubGenType = QuestSubGenType.ServantChange;
                break;
            // 어느 타입에도 포함되지 않음.
            default :
                _questSubGenType = QuestSubGenType.None;
                
                break;
        }

        QuestValueCountProcess(ref questTypeId, ref value0, ref value1);
        return;
    }

    /// <summary>
    /// Third step of the chain. It turns _questGenType into a value count, with Random giving one
    /// value and CustomQuest giving two.
    /// </summary>
    void QuestValueCountProcess(ref int questTypeId, ref int value0, ref int value1) {
        switch (_questGenType) {
            case QuestGenType.Random:
                _questCheckValueCount = QuestCheckType.OneValue;
                break;
            case QuestGenType.CustomQuest:
                _questCheckValueCount = QuestCheckType.TwoValue;
                break;
            default:
                _questCheckValueCount = QuestCheckType.OneValue;
                break;
        }

        QuestValueFixProcess(ref questTypeId, ref value0, ref value1);
    }

    /// <summary>
    /// Final step of the chain. It fills the values according to the count chosen above; the ref
    /// parameters flow back to QuestGen, so changes to questTypeId here change the quest that is
    /// requested.
    /// </summary>
    void QuestValueFixProcess(ref int questTypeId, ref int value0, ref int value1) {
        switch (_questCheckValueCount) {
            case QuestCheckType.OneValue:
                QuestOneValueFixProcess(ref questTypeId, ref value0);
                break;
            case QuestCheckType.TwoValue:
                QuestTwoValueFixProcess(ref questTypeId, ref value0, ref value1);
                break;
            default : 
                Debug.LogWarning("Quest Check Type Error");
                break;
        }
    }

    /// <summary>
    /// Rolls value0 from the row of the current questTypeId. Unity's integer Random.Range excludes
    /// its upper bound, so +1 makes Max inclusive; for example, Min 3 and Max 5 give 3, 4 or 5.
    /// Fallbacks call this again after changing the id so that value0 follows the new row's range.
    /// </summary>
    void QuestOneValueFixProcess(ref int questTypeId, ref int value0) {
        int _min = Datatable.Inst.dtMateQuest[questTypeId].ClearValue0_Min;
        int _max = Datatable.Inst.dtMateQuest[questTypeId].ClearValue0_Max;
        
        value0 = Random.Range(_min, _max+1);
    }

    /// <summary>
    /// Rolls value0 from the original row, then fills value1 by sub type. When no fitting target
    /// exists, it falls back to a one-value quest by rewriting questTypeId, setting value1 to 0 and
    /// re-rolling value0. The fallback ids used are 13, 21, 23, 31, 41, 51 and 55, all from the
    /// Random list. The shared sub-type field keeps its earlier value after a fallback.
    /// </summary>
    void QuestTwoValueFixProcess(ref int questTypeId, ref int value0, ref int value1) {
        QuestOneValueFixProcess(ref questTypeId, ref value0);
        switch (_questSubGenType) {
            case QuestSubGenType.None:
                Debug.LogWarning("mateQuest Error");
                // Reached only when a CustomQuest id has no sub type in QuestSubTypeGenProcess,
                // which none of the ids listed there do.
                questTypeId = 13;
                value1 = 0;
                QuestOneValueFixProcess(ref questTypeId, ref value0);
                break;
            case QuestSubGenType.Lv :
                // 현재레벨에 해당하는 경험치가 없으면 지정 퀘스트
                if(Datatable.Inst.dtPlayerEXP[LSHandler.Inst.user.iLV].ReqEXP < 0)
                {
                    questTypeId = 21;
                    value1 = 0;
                    QuestOneValueFixProcess(ref questTypeId, ref value0);
                }       
                else if(Datatable.Inst.dtPlayerEXP.ContainsKey(LSHandler.Inst.user.iLV+2))
                {                        
                    value1 = LSHandler.Inst.user.iLV+2;
                }
                else
                {
                    value1 = LSHandler.Inst.user.iLV+1;
                }
                break;
            case QuestSubGenType.Lesson :
                // Targets one lesson grade the player has not reached yet. Lesson type is 2 or 3,
                // because the integer upper bound 4 is excluded.
                List<int> tmpiLessonList = new List<int>(Datatable.Inst.dtLessonSubList.Keys);
                int tmpMaxLessonType = 0; 
                int tmpResult = 0;
                bool bCorrectResult = true;
                tmpMaxLessonType = Random.Range(2, 4);

                // The keys are sorted in descending order. Since tmpResult only grows, it ends as
                // the largest qualifying key.
                tmpiLessonList.Sort(delegate (int x, int y)
                {
                    if (x > y) return -1;
                    else if (x < y) return 1;
                    else return 0;
                });

                foreach (int idi in tmpiLessonList)
                {
                    // Rows whose lesson type the player does not have yet are ignored entirely.
                    if(LSHandler.Inst.GetLesson(Datatable.Inst.dtLessonSubList[idi].LessonType) == null)
                    {
                        continue;
                    }

                    if(Datatable.Inst.dtLessonSubList[idi].LessonType != tmpMaxLessonType)
                    {
                        continue;
                    }

                    // 과제를 모두 완료하지 않음.
                    if(LSHandler.Inst.GetLesson(Datatable.Inst.dtLessonSubList[idi].LessonType).iGrade < Datatable.Inst.dtLessonSubList[idi].Grade)
                    {
                        // Any matching row above the player's grade marks the lesson as
                        // unfinished, even if that row is not open.
                        bCorrectResult = false;
                        continue;
                    }
                    
                    // Only rows that the player has already reached and that have OpenService
                    // above 0 can become tmpResult.
                    if(Datatable.Inst.dtLessonSubList[idi].OpenService() <= 0)
                        continue;
                        
                    // Example: for type 3, row 305 needs grade 5 and row 304 needs grade 4, and
                    // the player has grade 4. Row 305 clears bCorrectResult, and row 304 becomes
                    // tmpResult, provided it is open.
                    if(idi > tmpResult)
                        tmpResult = idi;
                }

                // bCorrectResult stays true when no matching row is above the player's grade,
                // including when no row matches, and then the quest falls back to type 23.
                if (bCorrectResult) {
                    questTypeId = 23;
                    value1 = 0;
                    QuestOneValueFixProcess(ref questTypeId, ref value0);
                }
                else if(Datatable.Inst.dtLessonSubList.ContainsKey(tmpResult)) 
                {
                            
                    // tmpResult is still 0 when no row qualified. That case, or a key missing from
                    // the table, goes to the fallback below.
                    value1 = tmpResult;
                } else {
                            
                    questTypeId = 23;
                    value1 = 0;
                    QuestOneValueFixProcess(ref questTypeId, ref value0);
                    Debug.LogWarning("Lesson Quest Error");
                }

                break;
            case QuestSubGenType.Spot :

                // A spot whose NextID points to itself gives fallback type 31. If NextID is lower
                // than the current spot, neither branch runs and value1 stays 0 with the type id
                // unchanged.
                if(Datatable.Inst.dtSpot[LSHandler.Inst.user.idSpot].NextID == LSHandler.Inst.user.idSpot)
                {
                    questTypeId = 31;
                    QuestOneValueFixProcess(ref questTypeId, ref value0);
                    value1 = 0;
                }
                else if(LSHandler.Inst.user.idSpot < Datatable.Inst.dtSpot[LSHandler.Inst.user.idSpot].NextID)
                {
                    // The current spot's own ID, not NextID, becomes value1.
                    value1 = Datatable.Inst.dtSpot[LSHandler.Inst.user.idSpot].ID;
                }
                break;
            case QuestSubGenType.MyServant :
                // Picks one of the player's own servants. A type id not found in dtServant, which
                // includes 0 unless dtServant has that key, turns 52 into 51 and 56 into 55.
                int _tmpServantTypeID = GetServantTypeID(questTypeId);
                    
                // 유대감 주어
                if(questTypeId == 52) 
                {
                    if(Datatable.Inst.dtServant.ContainsKey(_tmpServantTypeID))
                    {
                        value1 = _tmpServantTypeID;
                    } else {
                            
                        questTypeId = 51;
                        QuestOneValueFixProcess(ref questTypeId, ref value0);
                        value1 = 0;
                    }
                }                   
                else if(questTypeId == 56) 
                {
                    if(Datatable.Inst.dtServant.ContainsKey(_tmpServantTypeID))
                    {
                        value1 = _tmpServantTypeID;
                    } else {

                        questTypeId = 55;
                        QuestOneValueFixProcess(ref questTypeId, ref value0);
                        value1 = 0;
                    }
                }
                break;
            // Looks for an enemy servant in three stages. First it uses the first raid boss feed
            // whose iCount is "0". Then it uses a random battle feed with a non-exceptional enemy
            // servant. If both fail, the quest falls back to type 41.
            case QuestSubGenType.EnemyServant :
                List<LSHandler.Feed> bossFeedTmpList;
                List<LSHandler.Feed> convFeedTmpList = new List<LSHandler.Feed>();
                bossFeedTmpList = LSUIHandler.Inst.feedData.GetBossFeedList(0);
                    
                // 조사 보스 레이드 리스트 처리
                foreach(LSHandler.Feed f in bossFeedTmpList) 
                {       
                    // Because of the && short-circuit, the JSON in sData is decoded only for feeds
                    // whose sData contains "raid".
                    if(f.sData.IndexOf("raid") != -1 && GetSData("iCount", f) == "0") 
                    {
                        convFeedTmpList.Add(f);
                    }
                }

                // With no open raid, it falls back to the general feed list, and type 41 is used
                // when that list is empty too.
                if(convFeedTmpList.Count < 1)
                {                        
                    var _tmp = LSUIHandler.Inst.feedData.GetFeedList(0);
                    if(_tmp.Count < 1) {
                        questTypeId = 41;
                        QuestOneValueFixProcess(ref questTypeId, ref value0);
                        value1 = 0;
                    } else {
                        int tmpEnemyServantTypeId = 0;
                        for(int i = 0; i < _tmp.Count; i++)
                        {
                            // Draws with replacement, at most once per feed; with 3 feeds, all 3
                            // draws can land on the same feed, so a suitable feed can be missed.
                            int tmpIndex = Random.Range(0, _tmp.Count);
                            int _idFeed = _tmp[tmpIndex].idFeed;

                            // 조사 몬스터/ NPC 서번트 정보 처리
                            if(_idFeed == (int)ServerFeedType.Battle) // 조사 몬스터/ 조사 NPC
                            {
                                if(((_tmp[tmpIndex] as LSHandler.FeedBattle).idEnemyServant) != 0)
                                {
                                    int tmpEnemeyServantIndex = (_tmp[tmpIndex] as LSHandler.FeedBattle).idEnemyServant;

                                    //  적에 속한 NPC는 빼둔다 
                                    if((_tmp[tmpIndex] as LSHandler.FeedBattle).enemyType != (int)EnemyType.Exceptional && Datatable.Inst.dtServant.ContainsKey((tmpEnemeyServantIndex))) 
                                    {
                                        tmpEnemyServantTypeId = tmpEnemeyServantIndex;                        
                                    }
                                }
                            }

                            // Stops drawing at the first suitable servant.
                            if(tmpEnemyServantTypeId != 0) break;
                        }
                        if(tmpEnemyServantTypeId != 0)
                        {
                            if(Datatable.Inst.dtServant.ContainsKey(tmpEnemyServantTypeId))
                            {
                                value1 = tmpEnemyServantTypeId;
                            } else {

                                questTypeId = 41;
                                QuestOneValueFixProcess(ref questTypeId, ref value0);
                                value1 = 0;
                            }
                        }
                        else
                        {
                            questTypeId = 41;
                            QuestOneValueFixProcess(ref questTypeId, ref value0);
                            value1 = 0;
                        }
                    }
                } else {
                    // Only the first open raid feed in list order is used, not a random one.
                    int tmpServantTypeId = (convFeedTmpList[0] as LSHandler.FeedBattle).idEnemyServant;
                    if(Datatable.Inst.dtServant.ContainsKey(tmpServantTypeId))
                    {
                        value1 = tmpServantTypeId;
                    } else {

                        questTypeId = 41;
                        QuestOneValueFixProcess(ref questTypeId, ref value0);
                        value1 = 0;
                    }
                }
                break;
            // Picks a random item that is listed in both dtMateQuestItem and dtItem. If there is
            // none, value1 stays 0, and QuestGen then replaces the quest with dialogue 76.
            case QuestSubGenType.Item :                    
                int tmpItemIndex = 0;

                List<int> filterTmpList = new List<int>();
                
                // 멧이 퀘스트로 요청 가능한 리스트
                foreach(KeyValuePair<int, _Datatable.MateQuestItem> _matequestitem in Datatable.Inst.dtMateQuestItem)
                {
                    if(Datatable.Inst.dtItem.ContainsKey(_matequestitem.Key))
                    {
                        filterTmpList.Add(_matequestitem.Key);
                    }
                }

                if(filterTmpList.Count < 1)
                {
                    tmpItemIndex = 0;
                } else {
                    tmpItemIndex = filterTmpList[Random.Range(0, filterTmpList.Count)];
                }
                
                if(tmpItemIndex != 0)
                {
                    value1 = tmpItemIndex;
                }
                break;
            // Needs only value0, which was already rolled above.
            case QuestSubGenType.ElectionPeriod :
                value1 = 0;
                break;
            // Replaces value0, not value1, with a random key from dtServantChange whose OnService
            // is 1; value1 stays 0. With no such key, value0 keeps the range roll and a warning is
            // logged.
            case QuestSubGenType.ServantChange :                    
                List<int> tmpValue0List = new List<int>();
                foreach(KeyValuePair<int, _Datatable.ServantChange> _datatable_1 in Datatable.Inst.dtServantChange)
                {
                    if(_datatable_1.Value.OnService == 1)
                    {
                        tmpValue0List.Add(_datatable_1.Key);
                    }
                }

                if(tmpValue0List.Count > 0)
                    value0 = tmpValue0List[Random.Range(0, tmpValue0List.Count)];
                else
                    Debug.LogWarning("ServantChange Quest Error");
                break;
        }
    }

    /// <summary>
    /// Decodes the feed's JSON on every call and returns the text form of one top-level value.
    /// </summary>
    string GetSData(string key, LSHandler.Feed feed) {
        return (((AL.Util.JsonDecode(feed.sData)) as IDictionary)[key]).ToString();
    }

    /// <summary>
    /// Returns the servant type id of one random owned servant that can still grow, or 0. It
    /// returns 0 when the player owns fewer than 2 servants or when questType is neither 52 nor 56,
    /// because the candidate list is then empty.
    /// </summary>
    int GetServantTypeID(int questType) {

        // 서번트 2마리 미만이면 리턴
        if(LSHandler.Inst.servants.Count < 2) {
            return 0;
        }

        // 리스트 생성(있는 서번트 리스트)
        List<long> tmpServantCountListId = new List<long>();
        foreach (KeyValuePair<long, LSHandler.Servant> _servant in LSHandler.Inst.servants) {
        switch(questType)
        {
            case 52:
                tmpServantCountListId.Add(_servant.Key);
                break;
            case 56:
                tmpServantCountListId.Add(_servant.Key);
                break;
        }
        }

        long tmpServantId = 0;
        switch(questType)
        {
            // 유대감 주어
            case 52:
                // For 52, a servant qualifies while iFusion is below maxFusion. Draws are with
                // replacement, one per owned servant, so an eligible servant can go undrawn and
                // the result is then 0.
                for(int i = 0; i < tmpServantCountListId.Count; i++) {
                    tmpServantId = tmpServantCountListId[Random.Range(0, tmpServantCountListId.Count)];
                    if(LSHandler.Inst.servants.ContainsKey(tmpServantId))
                    {
                        if(LSHandler.Inst.servants[tmpServantId].iFusion < LSHandler.Inst.servants[tmpServantId].maxFusion)
                        {
                            return LSHandler.Inst.servants[tmpServantId].servantTypeID;
                        }
                    }
                }
                break;
            // 서번트 스킬 강화 훈련법
            case 56:
                // For 56, a servant qualifies if it has a skill below level 4; the same limit on
                // draws applies.
                for(int i = 0; i < tmpServantCountListId.Count; i++) {
                    tmpServantId = tmpServantCountListId[Random.Range(0, tmpServantCountListId.Count)];
                    if(LSHandler.Inst.servants.ContainsKey(tmpServantId))
                    {
                        if(LSHandler.Inst.servants[tmpServantId].isExistSkill)
                        {
                            if(LSHandler.Inst.servants[tmpServantId].iSkillLV < 4)
                            {
                                return LSHandler.Inst.servants[tmpServantId].servantTypeID;
                            }
                        }
                    }
                }
                break;
        }
        return 0;
    }

    //연결된 멧 보내기
    public int GetMateIdRandom() {
        // Returns a random linked mate that has not expired, or 0 when the dictionary is null or
        // every mate has expired. LoadMate uses the 0 result as its gate, and several fallback
        // dialogues use this method to pick a speaker.
        if(null == LSHandler.Inst.mateServants) {
            return 0;
        }

        List<LSHandler.MateServant> mateServantTmpList = new List<LSHandler.MateServant>();
        foreach(KeyValuePair<int, LSHandler.MateServant> _mateServant in LSHandler.Inst.mateServants) {
            // The comparison is inclusive, so a mate whose iExpire equals serverTime still counts
            // here, but not in OneMateId, which uses a strict comparison.
            if(LSHandler.Inst.serverTime <= _mateServant.Value.iExpire) {
                LSHandler.MateServant _mateServant_1 = new LSHandler.MateServant();
                
                _mateServant_1.idMate = _mateServant.Value.idMate;
                _mateServant_1.iExpire = _mateServant.Value.iExpire;
                _mateServant_1.iType = _mateServant.Value.iType;
                _mateServant_1.uidMateServant = _mateServant.Value.uidMateServant;
                _mateServant_1.uidUser = _mateServant.Value.uidUser;
                mateServantTmpList.Add(_mateServant_1);
            }
        }
        if (mateServantTmpList.Count > 0)
            return mateServantTmpList[Random.Range(0, mateServantTmpList.Count)].idMate;
        return 0;
    } 
    /// <summary>
    /// Entry point for a player action. It returns silently during the tutorial or when no mate is
    /// linked. Otherwise it resolves a content id and then a reaction id. The special reaction ids
    /// -1, -2 and 0 are handled locally without a server request. A positive id passes a per-action
    /// cooldown check, takes a snapshot of the current effects, and is sent through the fixed-mate
    /// or random-mate API depending on whether mateId is 0.
    /// </summary>
    public void LoadMate(int userActionId, int mateId=0, System.Action endDelegate = null, System.Action exploreDelegate = null) {
        if (TutorialManager.isProgress)
            return;

        // User 연결하는 MateId가 없으면 리턴
        if(GetMateIdRandom() == 0) {
            return;
        }

        // oneTime flag
        LSUIHandler.Inst.oneTimeFlag = false;

        // 일회성 Mate Action 별 컨테스트 ID 얻어오기
        var tmpMateConId = MateDatableManager.GetConID(userActionId);

        // 일회성 Mate에 뿌려줄 콘텐스트 ID 저장
        LSUIHandler.Inst.MateConId = tmpMateConId;

        // Content id 0 shows dialogue 74 but does not return, so a reaction id is still looked up
        // for content 0.
        if(tmpMateConId == 0)
        {
            // doneTime처리
            mateDialogueManager.CallFixMate(74, Inst.GetMateIdRandom());            
        }
        
        // 멧의 반응 Id 얻어오기
        var tmpReactionId = MateDatableManager.GetReactionId(tmpMateConId);

        // Mate에 뿌려줄 리액션 ID 저장
        LSUIHandler.Inst.MateReactionId = tmpReactionId;
        
        // 오늘 사라지기 처리
        if(tmpReactionId == -1)
        {
            // Reaction -1 shows dialogue 84 at most once per cooldown window. The method then
            // returns whether or not the line was shown, and neither delegate is called.
            var _tmpflag = false;

            // A missing entry counts as due. An entry is due once its stored time is at or before
            // serverTime.
            if (LSHandler.Inst.clientData.mateUserActionIdTimeDic.ContainsKey(userActionId))
            {
                if (LSHandler.Inst.clientData.mateUserActionIdTimeDic[userActionId] <=
                    LSHandler.Inst.serverTime)
                {
                    _tmpflag = true;
                }
                else
                {
                    _tmpflag = false;
                }
            }
            else
            {
                _tmpflag = true;
            }
            
            if(_tmpflag)
            {
                // doneTime처리
                mateDialogueManager.CallFixMate(84, Inst.GetMateIdRandom());
                // The multiplication by 60*1000 means times are in milliseconds. For example, a
                // ConIdIntervalMinute of 30 stores serverTime + 1,800,000.
                LSHandler.Inst.clientData.mateUserActionIdTimeDic[userActionId] = (LSHandler.Inst.serverTime + (MateSetting.Inst.ConIdIntervalMinute * 60 * 1000));
                // Persists client data so the cooldown survives a restart; the result of the save
                // is ignored.
                LSHandler.Inst.doClientDataSet((object callback) => {
                });
            }

            return;
        }
        else if(tmpReactionId == -2) // 비활성화의 경우 PASS
        {
            // 비활성화 처리
            Debug.LogWarning("not Active");
            return;
        }
        else if(tmpReactionId == 0) // 고정 대사가 아닌경우 PASS
        {
                // doneTime처리
                mateDialogueManager.CallFixMate(75, Inst.GetMateIdRandom());
        }
        else
        {
            // Stored for ReactionID, which runs later in the server callback and uses this id as
            // the cooldown key.
            LSUIHandler.Inst.MateUserActionId = userActionId;

            var _tmpflag = false;
            
            if (LSHandler.Inst.clientData.mateUserActionIdTimeDic.ContainsKey(userActionId))
            {
                if (LSHandler.Inst.clientData.mateUserActionIdTimeDic[userActionId] <=
                    LSHandler.Inst.serverTime)
                {
                    _tmpflag = true;
                }
                else
                {
                    _tmpflag = false;
                }
            }
            else
            {
                _tmpflag = true;
            }

            // When the action is due, the next time is written before the request is sent, so the
            // cooldown is already running even if the request fails.
            if(_tmpflag)
            {     
                // 클라이언트 데이터베이스 리액션 ID 쿨타임 저장
                LSHandler.Inst.clientData.mateUserActionIdTimeDic[userActionId] = (LSHandler.Inst.serverTime + (MateSetting.Inst.ConIdIntervalMinute * 60 * 1000));
                LSHandler.Inst.doClientDataSet((object callback) => {
                });

            }
            else
            {
                // 쿨타임 상태
                if(endDelegate != null) endDelegate();
                if(exploreDelegate !=null) exploreDelegate();

                // Logs the remaining wait; for example, 125,000 ms left gives 125000/60/1000 = 2
                // minutes and (125000/1000)%60 = 5 seconds.
                Debug.LogWarning("mate coolTime" + ( (LSHandler.Inst.clientData.mateUserActionIdTimeDic[userActionId] - LSHandler.Inst.serverTime ) / 60 / 1000) + "minute" +
                    (((LSHandler.Inst.clientData.mateUserActionIdTimeDic[userActionId] - LSHandler.Inst.serverTime ) / 1000) % 60) + "second");
                return;
            }

            // 현재 버프 이펙트 상태 저장
            LSHandler.Inst.saveEffects = new AL.NetDictionary<int, LSHandler.Effect>();
            
            // The current effect entries are copied into a new dictionary before the request, so
            // the set from before the reaction is still held in saveEffects afterwards.
            foreach(KeyValuePair<int, LSHandler.Effect> _effect in LSHandler.Inst.effects) {
                LSHandler.Inst.saveEffects[_effect.Key] = _effect.Value;
            }

            // 0 means the caller named no mate, so the random-mate path chooses one.
            if(mateId == 0) {
                RondomMateReactionApi(tmpReactionId, endDelegate, exploreDelegate);
            } else {
                FixMateReactionApi(tmpReactionId, mateId, endDelegate, exploreDelegate);
            }
        }        
    }

    /// <summary>
    /// Sends a reaction request for a specific mate. On success, it keeps the last reward, runs
    /// ReactionID with the reaction type from the server, and schedules rewardShow after one
    /// second. On failure, it maps the error code to a fixed dialogue id and always calls
    /// exploreDelegate, but never endDelegate. An unlisted error code shows no dialogue.
    /// </summary>
    public void FixMateReactionApi(int reactionId, int mateId, System.Action endDelegate = null, System.Action exploreDelegate = null) {
        // 멧 조사 메이트 콘텐스트 상호작용 처리 정보 저장
        mateReactionId = reactionId;

        SceneManager.Inst.ShowLoadingView();

        LSHandler.Inst.doMateReaction(Inst.mateReactionId, mateId, (object callback) => {
            SceneManager.Inst.HideLoadingView();

            if(callback == null) 
            {
                _mateReward = new LSHandler.Reward();
                // The loop leaves the last reward in the list, so with three rewards only the
                // third is shown. An empty list leaves the new empty Reward.
                List<LSHandler.Reward> _tmp = new List<LSHandler.Reward>(LSHandler.Inst.rewards);
                if(null != _tmp) {
                    for(int i = 0; i < _tmp.Count; i++) {
                        _mateReward = _tmp[i];
                    }
                }

                // Mate 메세지
                Mate.Inst.ReactionID(LSHandler.Inst.mateReactionType, mateId, endDelegate);
                // Invoke finds the method by its string name, so renaming rewardShow stops this
                // call without a compile error.
                Invoke("rewardShow", 1);
            } else {
                switch((string)callback)
                {
                    // InvalidData
                    case "INVALID_MATE_DATA":
                        // 결과 팝업 닫히고 멧대사 처리 방법 필요
                        mateDialogueManager.CallFixMate(76, mateId);
                        break;
                    case "INVALID_MATE_SERVICE":
                        mateDialogueManager.CallFixMate(77, mateId);
                        break;
                    case "INVALID_MATE_MAX_COUNT":
                        mateDialogueManager.CallFixMate(78, mateId);
                        break;
                    case "INVALID_MATE_REACTION_DATA":
                        mateDialogueManager.CallFixMate(79, mateId);
                        break;
                    case "INVALID_MATE_REACTION_REWARD":
                        mateDialogueManager.CallFixMate(80, mateId);
                        break;
                    case "INVALID_MATE_REWARD_DATA":
                        mateDialogueManager.CallFixMate(81, mateId);
                        break;
                    case "INVALID_ACTIVE_EFFECT_DT":
                        mateDialogueManager.CallFixMate(82, mateId);
                        break;
                    case "INVALID_ACTIVE_EFFECT_EXPLORE":
                        mateDialogueManager.CallFixMate(83, mateId);
                        break;
                    case "INVALID_ACTIVE_EFFECT_ELECTION_INFO":
                        mateDialogueManager.CallFixMate(84, mateId);
                        break;
                    case "INVALID_MATE_QUEST_CREATE_DT":
                        mateDialogueManager.CallFixMate(85, mateId);
                        break;
                    case "INVALID_MATE_QUEST":
                        mateDialogueManager.CallFixMate(86, mateId);
                        break;
                    case "INVALID_MATE_QUEST_COUNT":
                        mateDialogueManager.CallFixMate(87, mateId);
                        break;
                    case "INVALID_MATE_QUEST_CREATE_CHECK":
                        mateDialogueManager.CallFixMate(88, mateId);
                        break;
                    case "INVALID_ALREADY_MATE_QUEST":
                        mateDialogueManager.CallFixMate(89, mateId);
                        break;
                    case "ALREADY_MATE_EFFECT":
                        mateDialogueManager.CallFixMate(92, mateId);
                        break;
                }
            
                // doneTime 가 적용되는 일회성 UserActiveId에 대해서는 다시 처리해준다.
                if (exploreDelegate != null) exploreDelegate();
            } 
        });
    }

    /// <summary>
    /// Floats a cookie icon when the stored reward is an item reward of one of three reward kinds.
    /// values[0] must equal MateRewardItemId and values[1] must be above 0. Any other reward
    /// returns without clearing _mateReward.
    /// </summary>
    void rewardShow() {
        
        // 보상인지 체크
        if(_mateReward == null) {
            return;
        }

        if(!LSHandler.isCorrectReward(_mateReward, "mateReactionType", "Item", new int[] { 0, 1 })
        && !LSHandler.isCorrectReward(_mateReward, "mateReaction", "Item", new int[] { 0, 1 })
        && !LSHandler.isCorrectReward(_mateReward, "mateQuestClear", "Item", new int[] { 0, 1 })
        ) {
            return;
        }

        // values[0] holds the item id and values[1] the count; both are parsed as integers.
        int rewardType = int.Parse(_mateReward.values[0]);
        int count = int.Parse(_mateReward.values[1]);

        if (count > 0 && rewardType == MateSetting.Inst.MateRewardItemId)
        {
            SoundManager.Inst.PlayEffect(SoundEffect.GET_COOKIE, false, true);

            // 쿠키보상 연산 처리
            GameObject cookieObject = Instantiate<GameObject>(cookieItemPrefab);
            // Setting transform.parent keeps the copy's world position while re-parenting it under
            // the counter object.
            cookieObject.transform.parent = cookieCountPositionObj.transform;
            // The image name is the constant followed by the count, so a count of 3 gives
            // "cookie_plus03" and a count of 12 gives "cookie_plus012".
            cookieObject.GetComponent<UIImageView>().SetTk2dImage(cookieImageName + count.ToString());

            // Rises 50 units on local y over one second, linearly, and then the copy is destroyed
            // and _mateReward is cleared.
            cookieObject.GetComponent<UIImageView>().ChangePositionAnimation(1.0f, cookieObject.transform.localPosition.x, cookieObject.transform.localPosition.y + 50f,
                            UIView.AnimationCurveOption.Linear, () => {
                                Destroy(cookieObject);
                                _mateReward = null;
                            });
        }
    }

    // 랜덤 리액션 ID 요청
    public void RondomMateReactionApi(int reactionId, System.Action endDelegate = null, System.Action exploreDelegate = null) {
        // 멧 조사 메이트 콘텐스트 상호작용 처리 정보 저장
        mateReactionId = reactionId;
        
        //mateId 설정
        int mateId = Mate.Inst.GetMateIdRandom();

        // Same success and failure handling as FixMateReactionApi, except the mate is chosen by
        // GetMateIdRandom. If none is linked, the method returns before any request, with neither
        // delegate called, and mateReactionId already set.
        if(mateId == 0) {
            return;
        }

        SceneManager.Inst.ShowLoadingView();

        // Reads mateReactionId through Inst, which is this component once it has registered as the
        // singleton.
        LSHandler.Inst.doMateReaction(Mate.Inst.mateReactionId, mateId, (object callback) => {
            SceneManager.Inst.HideLoadingView();

            if(callback == null) 
            {
                _mateReward = new LSHandler.Reward();
                List<LSHandler.Reward> _tmp = new List<LSHandler.Reward>(LSHandler.Inst.rewards);
                if(null != _tmp) {
                    for(int i = 0; i < _tmp.Count; i++) {
                        _mateReward = _tmp[i];
                    }
                }

                // Mate 메세지
                Mate.Inst.ReactionID(LSHandler.Inst.mateReactionType, mateId, endDelegate);
                Invoke("rewardShow", 1);
            } else {
                switch((string)callback)
                {
                    // InvalidData
                    case "INVALID_MATE_DATA":
                        // 결과 팝업 닫히고 멧대사 처리 방법 필요
                        mateDialogueManager.CallFixMate(76, mateId);
                        break;
                    case "INVALID_MATE_SERVICE":
                        mateDialogueManager.CallFixMate(77, mateId);
                        break;
                    case "INVALID_MATE_MAX_COUNT":
                        mateDialogueManager.CallFixMate(78, mateId);
                        break;
                    case "INVALID_MATE_REACTION_DATA":
                        mateDialogueManager.CallFixMate(79, mateId);
                        break;
                    case "INVALID_MATE_REACTION_REWARD":
                        mateDialogueManager.CallFixMate(80, mateId);
                        break;
                    case "INVALID_MATE_REWARD_DATA":
                        mateDialogueManager.CallFixMate(81, mateId);
                        break;
                    case "INVALID_ACTIVE_EFFECT_DT":
                        mateDialogueManager.CallFixMate(82, mateId);
                        break;
                    case "INVALID_ACTIVE_EFFECT_EXPLORE":
                        mateDialogueManager.CallFixMate(83, mateId);
                        break;
                    case "INVALID_ACTIVE_EFFECT_ELECTION_INFO":
                        mateDialogueManager.CallFixMate(84, mateId);
                        break;
                    case "INVALID_MATE_QUEST_CREATE_DT":
                        mateDialogueManager.CallFixMate(85, mateId);
                        break;
                    case "INVALID_MATE_QUEST":
                        mateDialogueManager.CallFixMate(86, mateId);
                        break;
                    case "INVALID_MATE_QUEST_COUNT":
                        mateDialogueManager.CallFixMate(87, mateId);
                        break;
                    case "INVALID_MATE_QUEST_CREATE_CHECK":
                        mateDialogueManager.CallFixMate(88, mateId);
                        break;
                    case "INVALID_ALREADY_MATE_QUEST":
                        mateDialogueManager.CallFixMate(89, mateId);
                        break;
                    case "ALREADY_MATE_EFFECT":
                        mateDialogueManager.CallFixMate(92, mateId);
                        break;
                }

                // doneTime 가 적용되는 일회성 UserActiveId에 대해서는 다시 처리해준다.
                if (exploreDelegate != null) exploreDelegate();
            } 
        });
    }
 
    // 리액션 ID
    public void ReactionID(int reactiontype,int mateId, System.Action reactionEndDelegate = null) {    
        // 일회성 ID인경우 클라이언트에 컨테스트 번호 클리어 리스트에 등록한다.
        if(LSUIHandler.Inst.oneTimeFlag)
        {
            // Runs in the server callback for a successful reaction. It first records a one-time
            // content id when oneTimeFlag is set, then updates the action cooldown, then acts on
            // the reaction type. LoadMate clears the flag before each request, so the content id
            // is recorded only if the flag is set to true somewhere between LoadMate and this
            // callback.
            LSHandler.Inst.clientData.mateOneTimeConList.Add(LSUIHandler.Inst.MateConId);
            LSHandler.Inst.doClientDataSet((object callback) => {
            });
            LSUIHandler.Inst.oneTimeFlag = false;
        }
         // 클라이언트 데이터베이스 리액션 ID 쿨타임 처리
        switch(LSUIHandler.Inst.MateUserActionId)
        {
            // User actions 1 to 5 always get the general content interval, whatever the reaction
            // type. This branch writes the time without calling doClientDataSet, so the value is
            // saved only when a later save runs.
            case 1 :
            case 2 :
            case 3 :
            case 4 :
            case 5 :
                LSHandler.Inst.clientData.mateUserActionIdTimeDic[LSUIHandler.Inst.MateUserActionId] = (LSHandler.Inst.serverTime + (MateSetting.Inst.ConIdIntervalMinute * 60 * 1000));
                break;
            default:
                switch((Mate.ReactionType)reactiontype)
                {
                    case ReactionType.None: 
                        break;
                    // Dialogue, Quest and Reward use the content list's own InterverMinute when
                    // MateConListId is set and the interval is not zero, for example 10 minutes
                    // giving serverTime + 600,000. Otherwise they use ActionIntervalMinute. None
                    // leaves the cooldown untouched.
                    case ReactionType.Dialogue : 
                        if(LSUIHandler.Inst.MateConListId != 0 && Datatable.Inst.dtMateActiveConList[LSUIHandler.Inst.MateConListId].InterverMinute != 0 )
                        {
                            LSHandler.Inst.clientData.mateUserActionIdTimeDic[LSUIHandler.Inst.MateUserActionId] = (LSHandler.Inst.serverTime + (Datatable.Inst.dtMateActiveConList[LSUIHandler.Inst.MateConListId].InterverMinute * 60 * 1000));
                            LSHandler.Inst.doClientDataSet((object callback) => {
                            });
                        } else {
                            LSHandler.Inst.clientData.mateUserActionIdTimeDic[LSUIHandler.Inst.MateUserActionId] = (LSHandler.Inst.serverTime + (MateSetting.Inst.ActionIntervalMinute * 60 * 1000));
                            LSHandler.Inst.doClientDataSet((object callback) => {
                            });
                        }
                        break;
                    case ReactionType.Quest : 
                        if (LSUIHandler.Inst.MateConListId != 0 &&
                            Datatable.Inst.dtMateActiveConList[LSUIHandler.Inst.MateConListId].InterverMinute != 0)
                        {
                            LSHandler.Inst.clientData.mateUserActionIdTimeDic[LSUIHandler.Inst.MateUserActionId] =
                                (LSHandler.Inst.serverTime + (Datatable.Inst.dtMateActiveConList[LSUIHandler.Inst.MateConListId].InterverMinute * 60 * 1000));
                            LSHandler.Inst.doClientDataSet((object callback) => {
                            });
                        } else {
                            LSHandler.Inst.clientData.mateUserActionIdTimeDic[LSUIHandler.Inst.MateUserActionId] =
                                (LSHandler.Inst.serverTime + (MateSetting.Inst.ActionIntervalMinute * 60 * 1000));
                            LSHandler.Inst.doClientDataSet((object callback) => {
                            });
                        }                        
                        break;
                    case ReactionType.Reward :
                        if (LSUIHandler.Inst.MateConListId != 0 &&
                            Datatable.Inst.dtMateActiveConList[LSUIHandler.Inst.MateConListId].InterverMinute != 0)
                        {
                            LSHandler.Inst.clientData.mateUserActionIdTimeDic[LSUIHandler.Inst.MateUserActionId] =
                                (LSHandler.Inst.serverTime + (Datatable.Inst.dtMateActiveConList[LSUIHandler.Inst.MateConListId].InterverMinute * 60 * 1000));
                            LSHandler.Inst.doClientDataSet((object callback) => {
                            });
                        } else {
                            LSHandler.Inst.clientData.mateUserActionIdTimeDic[LSUIHandler.Inst.MateUserActionId] =
                                (LSHandler.Inst.serverTime + (MateSetting.Inst.ActionIntervalMinute * 60 * 1000));
                            LSHandler.Inst.doClientDataSet((object callback) => {
                            });
                        }
                        break;
                }
                break;

        }

        switch((Mate.ReactionType)reactiontype)
        {
            case ReactionType.Dialogue:
                var reactionId_dialogue = 0;
                string _reactionId_dialogue = Datatable.Inst.dtMateReaction[mateReactionId].ReactionId_Dialogue;
                string[] _splitedReactionId_dialogue = _reactionId_dialogue.Split(',');

                if(_splitedReactionId_dialogue.Length < 1)
                {
                    mateDialogueManager.CallFixMate(76, mateId, reactionEndDelegate);
                    return;
                }

                // ReactionId_Dialogue is a comma-separated list of dialogue ids, and one is picked
                // uniformly; for example, "12,15,20" gives each id a one-in-three chance.
                reactionId_dialogue = int.Parse(_splitedReactionId_dialogue[Random.Range(0, _splitedReactionId_dialogue.Length)]);
                mateDialogueManager.CallFixMate(reactionId_dialogue, mateId, reactionEndDelegate);
                break;
            case ReactionType.Quest :
                int questId = 0;
                // The comma-separated entries here are values of the QuestType column, not row
                // keys. One entry is picked, and then one dtMateQuest row with that QuestType is
                // picked.
                string _questionId = Datatable.Inst.dtMateReaction[mateReactionId].ReactionId_Quest;
                string[] _splitedQuestId = _questionId.Split(',');

                if(_splitedQuestId.Length < 1)
                {
                    return;
                }

                // 방문객에게 제한된 리액션 중 하나, questType 뽑기
                questId = int.Parse(_splitedQuestId[Random.Range(0, _splitedQuestId.Length)]);
                
                List<int> questTypeListTmp = new List<int>();

                // 동일한 questType 리스트 만들기
                foreach(KeyValuePair<int, _Datatable.MateQuest> _mateQuset in Datatable.Inst.dtMateQuest) {                    
                    if(_mateQuset.Value.QuestType == questId) {
                        questTypeListTmp.Add(_mateQuset.Key);
                    }
                }

                // 동일한 questType 중 하나 뽑기
                int tmpQuestTypeId = 0;
                if(questTypeListTmp.Count > 0)
                {
                    tmpQuestTypeId = questTypeListTmp[Random.Range(0, questTypeListTmp.Count)];
                } else {
                    // No row has the chosen QuestType, so dialogue 76 is shown by a random linked
                    // mate.
                    mateDialogueManager.CallFixMate(76, Mate.Inst.GetMateIdRandom(), reactionEndDelegate);
                    return;
                }

                // 수주하고 있는 퀘스트
                int _tmpMateQuestCount = 0;
                if(null != LSHandler.Inst.mateQuests) {
                    _tmpMateQuestCount = LSHandler.Inst.mateQuests.Count;
                }
                 // 퀘스트 세팅으로 세팅한 퀘스트 보드판 개수보다 높은 경우
                if((LSHandler.Inst.mateServants.Count * MateSetting.Inst.MatePerQuestBoard) > _tmpMateQuestCount) {
                    // 수주중이 아닌 그 퀘스트
                    if(!LSHandler.Inst.mateQuests.ContainsKey(tmpQuestTypeId)) {
                        // A new quest is created only when that exact type id is not already held;
                        // a held one gives dialogue 89, and a full board gives dialogue 87.
                        QuestGen(tmpQuestTypeId, mateId, reactionEndDelegate);
                    } else {
                        mateDialogueManager.CallFixMate(89, Mate.Inst.GetMateIdRandom(), reactionEndDelegate);
                    }
               } else
               {
                    mateDialogueManager.CallFixMate(87, Mate.Inst.GetMateIdRandom(), reactionEndDelegate);
               }
                break;
            case ReactionType.Reward :
                // Pay type 1 is fixed for server-given rewards. The reward row comes from
                // LSHandler's mateRewardTypeId.
                _payType = 1;
                var reactionId_reward = Datatable.Inst.dtMateReward[LSHandler.Inst.mateRewardTypeId].DialogueID;
                _rewardId = LSHandler.Inst.mateRewardTypeId;
                if(null != reactionEndDelegate) {
                    _hideBuffActivePopupDelegate = reactionEndDelegate;
                } else {
                    _hideBuffActivePopupDelegate = null;
                }
                // The dialogue, followed by the buff popup, is shown when the reward's effect is
                // already active, or when the reward row's Type equals Dialogue. In any other case
                // no line is shown and the end delegate runs at once.
                if(LSHandler.Inst.effects.ContainsKey(Datatable.Inst.dtMateReward[_rewardId].Effect_ID)) {
                    // The end delegate is not given to CallFixMate here; it travels through
                    // _hideBuffActivePopupDelegate to the popup, so it runs when the popup is
                    // dismissed.
                    mateDialogueManager.CallFixMate(reactionId_reward, mateId, ShowBuffActivePopup);
                } else if(!LSHandler.Inst.effects.ContainsKey(Datatable.Inst.dtMateReward[_rewardId].Effect_ID) && Datatable.Inst.dtMateReward[_rewardId].Type == (int)Mate.ReactionType.Dialogue) { 
                    mateDialogueManager.CallFixMate(reactionId_reward, mateId, ShowBuffActivePopup);
                } else {
                    if (reactionEndDelegate != null)
                    {
                        reactionEndDelegate();
                    }
                }
                break;
            case ReactionType.None: 
                // A None reaction shows nothing and only hands control back to the caller.
                if (reactionEndDelegate != null)
                {
                    reactionEndDelegate();
                }
                break;
		}
    }

    //연결된 멧 보내기
    public int OneMateId() {
        // Like GetMateIdRandom, but it returns 0 as soon as no mate is live, treats expiry as
        // strictly before serverTime, and does not check for a null dictionary.
        int mateIdTmp = 0;

        List<int> mateServantCountIdInt = new List<int>();
        foreach (KeyValuePair<int, LSHandler.MateServant> _mateServant in LSHandler.Inst.mateServants) {
            if(LSHandler.Inst.serverTime < _mateServant.Value.iExpire)
            {
                mateServantCountIdInt.Add(_mateServant.Value.idMate);
            }
        }
        if (mateServantCountIdInt.Count > 0)
            mateIdTmp = mateServantCountIdInt[Random.Range(0, mateServantCountIdInt.Count)];
        return mateIdTmp;
    }

    /// <summary>
    /// Shows a single dialogue line with no server call; endDelegate is passed straight to the
    /// dialogue manager.
    /// </summary>
    public void ShowDialogueByDialogueId(int dialogueId, int mateId, System.Action endDelegate = null) {
        var _dialogueId = dialogueId;
        mateDialogueManager.CallFixMate(_dialogueId, mateId, endDelegate);
    }

    /// <summary>
    /// Sets the three fields that ShowBuffActivePopup reads, then starts the reward dialogue with
    /// that popup as its end callback. The fields must be set first because the popup reads them
    /// only when the dialogue ends.
    /// </summary>
    public void ShowDialogueByRewardId(int rewardId, int mateId, int payType, System.Action hideBuffActivePopupDelegate = null) {
        int reactionId_reward = 0;
        
        // 1. active 팝업 delegate 연결
        _hideBuffActivePopupDelegate = hideBuffActivePopupDelegate; 

        _rewardId = rewardId;
        reactionId_reward = Datatable.Inst.dtMateReward[rewardId].DialogueID;
        _payType = payType;

        mateDialogueManager.CallFixMate(reactionId_reward, mateId, ShowBuffActivePopup);
    }

    /// <summary>
    /// Asks the server to clear a quest. On success, it removes the quest's cell first, shows the
    /// quest's completion dialogue, keeps the last reward and schedules rewardShow after one
    /// second. On failure, it maps the error code to a dialogue id; this list has no
    /// ALREADY_MATE_EFFECT case, and no delegate is called.
    /// </summary>
    public void ShowDialogueByQuestId(int questType, int mateId, System.Action<int> removeCellDelegate = null ) {
        var questTypeId = 0;
        questTypeId = questType;
        SceneManager.Inst.ShowLoadingView();
        LSHandler.Inst.doMateQuestClear(questTypeId, (object callback) => {
            SceneManager.Inst.HideLoadingView();

            if(callback == null) 
            {
                _mateReward = new LSHandler.Reward();
                if (removeCellDelegate != null) removeCellDelegate(questTypeId);

                var answerId = 0;
                // This delegate is saved after being called above.
                _removeCellDelegate = removeCellDelegate;
                // The completion dialogue is not followed by a buff popup, so any callback left
                // over from a reward flow is dropped.
                _hideBuffActivePopupDelegate = null;
                answerId = Datatable.Inst.dtMateQuest[questType].CompleteDialogueID;
                mateDialogueManager.CallFixMate(answerId, mateId);
                
                _mateReward = new LSHandler.Reward();
                List<LSHandler.Reward> _tmp = new List<LSHandler.Reward>(LSHandler.Inst.rewards);
                if(null != _tmp) {
                    for(int i = 0; i < _tmp.Count; i++) {
                        _mateReward = _tmp[i];
                    }
                }

                Invoke("rewardShow", 1);
                    
            } else {
                switch((string)callback)
                {
                    // InvalidData
                    case "INVALID_MATE_DATA":
                        // 결과 팝업 닫히고 멧대사 처리 방법 필요
                        mateDialogueManager.CallFixMate(76, mateId);
                        break;
                    case "INVALID_MATE_SERVICE":
                        mateDialogueManager.CallFixMate(77, mateId);
                        break;
                    case "INVALID_MATE_MAX_COUNT":
                        mateDialogueManager.CallFixMate(78, mateId);
                        break;
                    case "INVALID_MATE_REACTION_DATA":
                        mateDialogueManager.CallFixMate(79, mateId);
                        break;
                    case "INVALID_MATE_REACTION_REWARD":
                        mateDialogueManager.CallFixMate(80, mateId);
                        break;
                    case "INVALID_MATE_REWARD_DATA":
                        mateDialogueManager.CallFixMate(81, mateId);
                        break;
                    case "INVALID_ACTIVE_EFFECT_DT":
                        mateDialogueManager.CallFixMate(82, mateId);
                        break;
                    case "INVALID_ACTIVE_EFFECT_EXPLORE":
                        mateDialogueManager.CallFixMate(83, mateId);
                        break;
                    case "INVALID_ACTIVE_EFFECT_ELECTION_INFO":
                        mateDialogueManager.CallFixMate(84, mateId);
                        break;
                    case "INVALID_MATE_QUEST_CREATE_DT":
                        mateDialogueManager.CallFixMate(85, mateId);
                        break;
                    case "INVALID_MATE_QUEST":
                        mateDialogueManager.CallFixMate(86, mateId);
                        break;
                    case "INVALID_MATE_QUEST_COUNT":
                        mateDialogueManager.CallFixMate(87, mateId);
                        break;
                    case "INVALID_MATE_QUEST_CREATE_CHECK":
                        mateDialogueManager.CallFixMate(88, mateId);
                        break;
                    case "INVALID_ALREADY_MATE_QUEST":
                        mateDialogueManager.CallFixMate(89, mateId);
                        break;
                }
            } 
        });
    }


    // 2-1 버프 이펙트 띄우기
    void ShowBuffActivePopup()
    {
        // Has no parameters so that it fits the end-callback slot of CallFixMate. It reads the
        // reward fields when the dialogue finishes, and casts the integer _payType to the popup's
        // pay type enum.
        mateActionBuffPopup.Show(_rewardId, (MateActionBuffPopup.BuffPayType)_payType, _hideBuffActivePopupDelegate);
    }

    // 퀘스트 팝업 띄우기
    public void MateQuestGenPopup (LSHandler.MateQuest mateQuest, string questDesc)
    {
        // Forwards the created quest record and its description to the quest popup.
        mateQuestGenPopup.Show(mateQuest, questDesc);
    }
}
