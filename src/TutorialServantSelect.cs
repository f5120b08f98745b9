/*
 * Runs the tutorial step where the player picks one of three starting servants shown as a
 * carousel. Start saves the current tutorial text ID, fills each slot from GameSetting's initial
 * servant list, records each slot's starting position and scale, then lays the slots out. Prev and
 * Next wrap the active index, and ChangeActiveIndex moves the slots among the recorded positions
 * and shows that servant's tutorial text. Tapping the active slot asks for confirmation, then
 * calls doInitServant; on success a reward card plays and the object is disabled, which moves the
 * tutorial text on.
 */
using UnityEngine;

/*
 * 튜토리얼 서번트 선택 class
 */
public class TutorialServantSelect : MonoBehaviour {

    private const int initialServantCount = 3;
    [SerializeField] private TutorialServantSelectSlot[] slots;
    [SerializeField] private TutorialServantDetailInfo info;
    [SerializeField] private BattleRewardCard rewardCard;

    private int activeIndex = 0;
    private int initialTextID;
    private int[] initialServants = new int[initialServantCount];
    private Vector3[] initialPos = new Vector3[initialServantCount];
    private Vector2[] initialScale = new Vector2[initialServantCount];
    
    private void Start() {
        initialTextID = LSUIHandler.Inst.tutorialTextID;
        for (int i = 0 ; i < initialServantCount ; i++) {
            initialServants[i] = GameSetting.Inst.InitialServantList[i];
            slots[i].SetData(initialServants[i]);

            initialPos[i] = slots[i].transform.localPosition;
            initialScale[i] = slots[i].transform.localScale;
        }
        ChangeActiveIndex(true);
    }

    private void OnDisable() {
        // Text IDs initialTextID through initialTextID + 2 belong to the three servants, so the
        // next tutorial text starts at initialTextID + 3.
        LSUIHandler.Inst.tutorialTextID = initialTextID + initialServantCount;
        TutorialManager.Inst.ShowTutorial();
    }

    private void TapServantImage(UITapGestureRecognizer tapGestureRecognizer) {
        // The marker is used as the index into initialServants, so any marker outside 0 to 2 is
        // ignored.
        int index = tapGestureRecognizer.parentView.marker;
        if (index < 0 || index >= initialServantCount) return;
        string servantName = Datatable.Inst.dtServant[initialServants[index]].Name;
        string msgString = LSUIHandler.Inst.StringBuilderAppendFormat(DatatableManager.GetUIText(UIText.TUTORIAL_ALERT_SELECTSERVANT), servantName);

        SSAlertView.ShowConfirmCancelAlertView(msgString, (alertView) => {
            SceneManager.Inst.ShowLoadingView(0.3f);
            LSHandler.Inst.doInitServant(index, (result) => {
                SceneManager.Inst.HideLoadingView();
                // A null result means success; any other result is cast to a string and shown as
                // the failure message.
                if (result == null) { // 성공
                    TutorialManager.Inst.SaveStep((int)TutorialManager.TutorialStep.SELECT_SERVANT_CLEAR);
                    long idServantHave = 0;
                    // Looks for the key of the owned servant whose idServant matches the chosen
                    // one; if none matches, the key stays 0.
                    foreach (long key in LSHandler.Inst.servants.Keys) {
                        if (LSHandler.Inst.servants[key].idServant != initialServants[index]) continue;
                        idServantHave = key;
                        break;
                    }

                    rewardCard.Init(idServantHave, null);
                    rewardCard.Play();
                    // Disabling the object at the end of the animation triggers OnDisable.
                    rewardCard.endOfAnimationDelegate = () => {
                        gameObject.SetActive(false);
                    };
                }
                else { // 실패
                    SSAlertView.ShowConfirmAlertView((string)result, null);
                }
            });
        }, null);
    }

    private void TouchPrevButton(UIButton button) {
        activeIndex--;
        // Wraps around, so going back from 0 gives 2.
        if (activeIndex < 0) activeIndex += initialServantCount;
        ChangeActiveIndex(false);
    }

    private void TouchNextButton(UIButton button) {
        activeIndex++;
        if (activeIndex >= initialServantCount) activeIndex -= initialServantCount;
        ChangeActiveIndex(false);
    }

    private void ChangeActiveIndex(bool isFirst) {
        for (int i = 0 ; i < initialServantCount ; i++) {
            // Slot i moves to the position first held by slot (i - activeIndex) mod 3; with
            // activeIndex 1, slot 1 takes position 0, slot 2 position 1 and slot 0 position 2.
            int realPosIndex = i - activeIndex;
            if (realPosIndex < 0) realPosIndex += initialServantCount;
            if (realPosIndex >= initialServantCount) realPosIndex -= initialServantCount;

            slots[i].AddAnimation(initialPos[realPosIndex], initialScale[realPosIndex]);
            slots[i].SetActive(i == activeIndex);
        }
        
        info.SetData(initialServants[activeIndex]);

        // The first layout from Start leaves the tutorial text unchanged.
        if (!isFirst) {
            LSUIHandler.Inst.tutorialTextID = initialTextID + activeIndex;
            TutorialManager.Inst.ShowTutorial();
        }
    }

}
