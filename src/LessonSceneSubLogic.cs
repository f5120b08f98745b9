/*
 * Builds the list of sub-lessons for one lesson type chosen in an earlier scene, and opens the
 * PlayLesson scene for the tapped row. SceneInit runs CustomInit. CustomInit first prunes the feed
 * list through two server requests, then reads the lesson type from dicSceneData["Lesson"], fills
 * dataList through makeDataList and wires the table view delegates. MakeCell, CountOfCell and
 * SelectCellDelegate all index into dataList, so it must be rebuilt before Reload. When navigating
 * forward, the table's scroll offset is stored under "LessonSceneSub".
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LessonSceneSubLogic : LSSceneLogic
{
    [SerializeField]
    private UITableView lessonTableView;

    [SerializeField]
    private GameObject subjectLessonCellPrefab;

    [SerializeField]
    private UILabel titleLabel;

    [SerializeField]
    private ItemPopupView itemPopupView;

    /// <summary>
    /// Rows that back the table; makeDataList rebuilds them and the cell, count and select
    /// delegates read them.
    /// </summary>
    private List<LessonListDataType> dataList = new List<LessonListDataType>();

    /// <summary>
    /// Lesson type id unboxed from dicSceneData["Lesson"]; it stays 0 when that key is missing.
    /// </summary>
    private int selectedLessonType = 0;

    /// <summary>
    /// Feed list shared by both removal passes in CustomInit; RemoveUnusedFeed takes it by ref and
    /// may replace it.
    /// </summary>
    private List<LSHandler.Feed> _feedList;

    protected override void SceneInit()
    {
        base.SceneInit();

        SceneManager.Inst.SetDefaultBackbuttonDelegate();
        CustomInit();

        // 튜토리얼 체크
        if (TutorialManager.Inst)
        {
            // The Unity null check on the instance skips the tutorial when no TutorialManager
            // exists.
            TutorialManager.Inst.CheckAndStartSubTutorial(TutorialManager.Sub_Type.StudentCouncilPoint);
        }
    }

    protected override void HideAnimationBeforeLoadNewScene(Action endOfHideAnimation)
    {
        if (SceneManager.Inst.nextLoadDirection == SceneManager.LoadDirection.Next)
        {
            // Only forward navigation saves the offset; the old key is removed first because
            // Dictionary.Add throws on an existing key.
            LSUIHandler.Inst.dicTableViewPositionY.Remove("LessonSceneSub");
            LSUIHandler.Inst.dicTableViewPositionY.Add("LessonSceneSub", lessonTableView.GetContentOffset().y);
        }
        // Invoked on every path so the caller's continuation always runs.
        endOfHideAnimation();
    }

    private void makeDataList()
    {
        dataList.Clear();

        List<int> lessons = new List<int>(Datatable.Inst.dtLessonSubList.Keys);

        // Sorts ids in descending order so higher ids come first in the table, e.g. keys 3, 1, 2
        // become 3, 2, 1.
        lessons.Sort(
            delegate (int x, int y)
            {
                if (x > y) return -1;
                else if (x < y) return 1;
                else return 0;
            }
        );

        foreach (int lessonID in lessons)
        {
            // A row is kept only when the user has a lesson of its type, that type is the selected
            // one, and the user's grade is at least the row's grade; e.g. a user at grade 2 sees
            // grade 1 and 2 rows but not grade 3.
            if (LSHandler.Inst.GetLesson(Datatable.Inst.dtLessonSubList[lessonID].LessonType) != null && Datatable.Inst.dtLessonSubList[lessonID].LessonType == selectedLessonType && LSHandler.Inst.GetLesson(Datatable.Inst.dtLessonSubList[lessonID].LessonType).iGrade >= Datatable.Inst.dtLessonSubList[lessonID].Grade)
            {
                // Rows whose OpenService() is not positive are left out.
                if (Datatable.Inst.dtLessonSubList[lessonID].OpenService() > 0)
                {
                    LessonListDataType instance = new LessonListDataType();
                    instance.idLesson = lessonID;
                    instance.lessonName = Datatable.Inst.dtLessonSubList[lessonID].SubName;

                    // 이미 트란추 소장 가치인 트란추가 많아 다른 콘텐츠들과 리소스를 공유하는 것으로 대처하여, 존재하지 않는 테이블에 접근하는 문제 발생.
                    // 트란추에 대해 기본 이미지 에러 처리 함수가 있을 줄 알았으나 찾지 못해서, 굳이 별도의 처리는 하지 않기로 함.
                    if (Datatable.Inst.dtServant.ContainsKey(Datatable.Inst.dtLessonSubList[lessonID].NpcID))
                    {
                        instance.thumbImage = Datatable.Inst.dtServant[Datatable.Inst.dtLessonSubList[lessonID].NpcID].ThumbImage;
                    }
                    // On the user's current grade the shown level is their actual iLV, while lower
                    // grades show MaxLevel; e.g. a user at grade 2 level 4 sees a grade 1 row with
                    // max 10 as 10 / 10 and a grade 2 row as 4 / 10.
                    if (LSHandler.Inst.GetLesson(Datatable.Inst.dtLessonSubList[lessonID].LessonType).iGrade == Datatable.Inst.dtLessonSubList[lessonID].Grade)
                    {
                        instance.gradeLv = LSHandler.Inst.GetLesson(Datatable.Inst.dtLessonSubList[lessonID].LessonType).iLV;
                    }
                    else
                    {
                        instance.gradeLv = Datatable.Inst.dtLessonSubList[lessonID].MaxLevel;
                    }
                    instance.gradeMaxLv = Datatable.Inst.dtLessonSubList[lessonID].MaxLevel;

                    // Finds the contents row matching type, grade and shown level to get the
                    // repeat count and AP cost; max is reset to 1 on each pass, so with no match
                    // in a non-empty table it ends at 1 and ApCost keeps its default.
                    foreach (_Datatable.LessonContents curLesson in Datatable.Inst.dtLessonContents)
                    {
                        instance.max = 1;
                        if (curLesson.LessonType == selectedLessonType && curLesson.Grade == Datatable.Inst.dtLessonSubList[lessonID].Grade && curLesson.Level == instance.gradeLv)
                        {
                            instance.max = curLesson.RepeatCount;
                            instance.ApCost = curLesson.Cost_AP;
                            break;
                        }
                    }

                    // Past grades get current equal to max, which gives a full gauge; the current
                    // grade shows the user's iRepeat count.
                    if (LSHandler.Inst.GetLesson(Datatable.Inst.dtLessonSubList[lessonID].LessonType).iGrade == Datatable.Inst.dtLessonSubList[lessonID].Grade)
                    {
                        instance.current = LSHandler.Inst.GetLesson(Datatable.Inst.dtLessonSubList[lessonID].LessonType).iRepeat;
                    }
                    else
                    {
                        instance.current = instance.max;
                    }

                    instance.info = Datatable.Inst.dtLessonSubList[lessonID].RWD_Info;

                    dataList.Add(instance);
                }
            }
        }
    }


    private void CustomInit()
    {
        // 피드받은 친선도 지우기
        try
        {
            _feedList = LSUIHandler.Inst.feedData.GetFeedList();
            RemoveUnusedFriendFeed();

            // Second pass over the same list; the returned feed ids go to doFeedReward, and its
            // result is ignored.
            List<long> _removeList = LSUIHandler.Inst.RemoveUnusedFeed(ref _feedList);

            if (_removeList.Count > 0)
            {
                LSHandler.Inst.doFeedReward(_removeList.ToArray(),
                delegate (object doFeedRewardResult)
                {
                });
            }
        }
        catch
        {
            // Feed cleanup failures are only logged, so the lesson list below still loads.
            Debug.LogWarning("Lesson FeedRemove Error");
        }

        try
        {
            if (!LSUIHandler.Inst.dicSceneData.ContainsKey("Lesson"))
            {
                // Without a chosen lesson type the table is never wired or reloaded.
                return;
            }

            selectedLessonType = (int)LSUIHandler.Inst.dicSceneData["Lesson"];

            if (Datatable.Inst.dtLessonType.ContainsKey(selectedLessonType))
            {
                titleLabel.text = Datatable.Inst.dtLessonType[selectedLessonType].Name;
            }

            makeDataList();

            // An empty list shows an alert that goes back a scene, but the table below is still
            // wired and reloads with zero rows.
            if (dataList.Count <= 0)
            {
                SSAlertView.ShowConfirmAlertView(UIText.PLAYLESSON_INVALID_LESSON_MESSAGE,
                delegate (UIAlertView alertView)
                {
                    SceneManager.Inst.BackSceneAsync();
                });
            }

            // The delegates point the table at dataList just before Reload, so the table reads the
            // rows that were just built.
            lessonTableView.makeCellDelegate = MakeCell;
            lessonTableView.countOfCellDelegate = CountOfCell;
            lessonTableView.selectCellDelegate = SelectCellDelegate;

            lessonTableView.Reload();
        }
        catch (Exception E)
        {
            // Any exception in the block, such as an InvalidCastException from unboxing the scene
            // data to int, is logged and shows an alert that loads SelectLesson.
            Debug.LogWarning("LessonScene Error" + E);
            SSAlertView.ShowConfirmAlertView(UIText.PLAYLESSON_INVALID_LESSON_MESSAGE,
            delegate (UIAlertView alertView)
            {
                SceneManager.Inst.LoadSceneAsync("SelectLesson");
            });
        }
    }

    /// <summary>
    /// Collects feed ids to delete and sends them in one doFeedRemove call whose result is ignored;
    /// feeds whose iStart is later than serverTime are skipped.
    /// </summary>
    private void RemoveUnusedFriendFeed()
    {
        List<long> _removeList = new List<long>();
        for (int i = 0; i < _feedList.Count; i++)
        {
            if (_feedList[i].iStart > LSHandler.Inst.serverTime) { continue; }

            if (_feedList[i].isExpired)
            {
                //배틀 예약 시간 중인 아이템에 대해서는 삭제하지 않는다.
                try
                {
                    // For a feed that is not a FeedBattle, the as-cast yields null and the member
                    // access throws, so the catch below handles those feeds; expired battle feeds
                    // are removed only for the Irregular enemy type.
                    if ((_feedList[i] as LSHandler.FeedBattle).enemyType == (int)EnemyType.Irregular)	// ordinary enemy
                    {
                        _removeList.Add(_feedList[i].uidFeed);
                    }
                }
                catch
                {
                    try
                    {
                        // Among the other expired feeds, only one with idFeed 7 and customType 1
                        // is removed.
                        switch (_feedList[i].idFeed)
                        {
                            case 7:
                                LSHandler.FeedCustom _customFeed = (_feedList[i] as LSHandler.FeedCustom);
                                switch (_customFeed.customType)
                                {
                                    case 1:
                                        _removeList.Add(_feedList[i].uidFeed);
                                        break;
                                }
                                break;
                        }
                    }
                    catch
                    {
                        Debug.LogError("FriendFeedRemoveError");
                    }
                }
            }
            else
            {
                // An unexpired feed is considered only when its uidBattle is non-zero, that id is
                // missing from battles, and the enemy type is Exceptional.
                if (_feedList[i].uidBattle != 0 && !LSHandler.Inst.battles.ContainsKey(_feedList[i].uidBattle))
                {
                    if ((_feedList[i] as LSHandler.FeedBattle).enemyType == (int)EnemyType.Exceptional)	// sudden enemy
                    {
                        // When sData mentions lesson or explore, both iAttackHP and enemyCurrentHP
                        // must be positive; when it mentions friend, both inner branches add the
                        // id, so any positive iAttackHP removes the feed.
                        if (_feedList[i].sData.IndexOf("lesson") != -1 || _feedList[i].sData.IndexOf("explore") != -1)
                        {
                            if ((_feedList[i] as LSHandler.FeedBattle).iAttackHP > 0 && (_feedList[i] as LSHandler.FeedBattle).enemyCurrentHP > 0)
                            {
                                _removeList.Add(_feedList[i].uidFeed);
                            }
                        }
                        else if (_feedList[i].sData.IndexOf("friend") != -1)
                        {
                            if ((_feedList[i] as LSHandler.FeedBattle).iAttackHP > 0)
                            {
                                if ((_feedList[i] as LSHandler.FeedBattle).enemyCurrentHP > 0)
                                {
                                    _removeList.Add(_feedList[i].uidFeed);
                                }
                                else
                                {
                                    _removeList.Add(_feedList[i].uidFeed);
                                }
                            }
                        }
                    }
                }
            }
        }

        if (_removeList.Count > 0)
        {
            LSHandler.Inst.doFeedRemove(_removeList.ToArray(),
            delegate (object dofeedRewardResult)
            {
            });
        }
    }

    private GameObject MakeCell(UITableView tableView, int index)
    {
        GameObject tableViewCellObject = null;
        // Reuses a pooled cell with identifier SubjectLessonCell when one is free, otherwise
        // instantiates the prefab.
        tableViewCellObject = tableView.GetCellObjectInReusedPool("SubjectLessonCell");

        if (tableViewCellObject == null)
        {
            tableViewCellObject = Instantiate(subjectLessonCellPrefab) as GameObject;
        }
        // The closure captures index, so the cell's info button opens the popup with that row's
        // info.
        tableViewCellObject.gameObject.GetComponent<UITableViewSubjectLessonCell>().setData(dataList[index], delegate ()
        {
            itemPopupView.Show(dataList[index].info);
        });
        return tableViewCellObject;
    }

    private int CountOfCell(UITableView tableView)
    {
        return dataList.Count;
    }

    private void SelectCellDelegate(UITableView tableView, int index, UITableViewCell cell)
    {
        LSUIHandler.Inst.dicSceneData.Remove("PlayLesson");
        // The lesson id is stored as long under PlayLesson; the old entry is removed first because
        // Dictionary.Add rejects duplicates.
        LSUIHandler.Inst.dicSceneData.Add("PlayLesson", (long)dataList[index].idLesson);

        SceneManager.Inst.LoadSceneAsync("PlayLesson");
    }

    private void TouchBackButton(UIButton button)
    {
        SceneManager.Inst.BackSceneAsync();
    }
}
