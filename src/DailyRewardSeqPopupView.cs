/*
 * Shows the reward for the user's consecutive login count. CustomInit picks the highest "Sequence"
 * reward row whose Value the count has reached, then after 0.5 seconds either shows the reward
 * directly or plays a reveal effect first; in both cases name and count come from LSUIHandler's
 * seqReward, and a looping glow follows. _effectGen and CancelInvoke stop pending and repeating
 * effect calls whenever the popup is shown again or confirmed.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public class DailyRewardSeqPopupView : MonoBehaviour
{
    [SerializeField]
    private UIImageLabel dayLabel;

    [SerializeField]
    private UIView whiteView;

    [SerializeField]
    private UIImageView thumbnailImage;
    [SerializeField]
    private UIImageLabel countImageLabel;
    [SerializeField]
    private UILabel nameLabel;

    [SerializeField]
    private UISpriteAnimationImageView randomEffect01;
    [SerializeField]
    private GameObject randomEffect02;
    [SerializeField]
    private UIImageView randomEffect02EmitImage;
    [SerializeField]
    private UIView randomEffect02Blings;
    /// <summary>
    /// Generation counter bumped on Show and on confirm; a rotation loop started under an older
    /// value does not schedule itself again.
    /// </summary>
    private int _effectGen;

    private _Datatable.DailyReward curData;

    private System.Action _hideDelegate;

    public void Show(System.Action hideDelegate)
    {
        _hideDelegate = hideDelegate;

        // CancelInvoke clears the delayed start and the repeating bling rotation from a previous
        // showing; the counter bump keeps an emit rotation already in progress from rescheduling.
        _effectGen++;
        CancelInvoke();
        CustomInit();

        AnimationEffect.PopupShowAnimation(GetComponent<UIView>(), () => {

        });
    }

    private void CustomInit()
    {
        int iLoginSeq = LSHandler.Inst.user.iLoginSeq;

        List<_Datatable.DailyReward> seqDailyRewardTemp = new List<_Datatable.DailyReward>();
        foreach (_Datatable.DailyReward data in Datatable.Inst.dtDailyReward)
        {
            if (data.Type == "Sequence")
            {
                seqDailyRewardTemp.Add(data);
            }
        }
        seqDailyRewardTemp.Sort(SortCompare);

        int index = 0;
        // Rows are sorted by ascending Value, so scanning from the end finds the largest Value not
        // above the count, e.g. Values 7, 14, 30 with a count of 20 give 14; if no Value qualifies
        // the first row is used.
        for (int i = seqDailyRewardTemp.Count - 1; i >= 0; i--)
        {
            if (seqDailyRewardTemp[i].Value <= iLoginSeq)
            {
                index = i;
                break;
            }
        }

        curData = seqDailyRewardTemp[index];

        dayLabel.text = iLoginSeq.ToString();

        // IsRandom of 0 shows the reward plainly; any other value runs the reveal effect first.
        if (curData.IsRandom == 0)
        {
            Invoke("SetNormalData", 0.5f);
        }
        else
        {
            Invoke("StartRandomEffect01", 0.5f);
        }
    }

    private int SortCompare(_Datatable.DailyReward data1, _Datatable.DailyReward data2)
    {
        return data1.Value - data2.Value;
    }

    private void TouchConfirmButton(UIButton button)
    {
        _effectGen++;
        CancelInvoke();
        AnimationEffect.PopupHideAnimation(GetComponent<UIView>(), () => {

            // Clears the pending-reward flag that DailyRewardDaysPopupView reads, before the
            // caller's delegate runs; the delegate is then dropped so it runs once.
            LSUIHandler.Inst.isExistDailyReward = false;
            if (_hideDelegate != null)
            {
                _hideDelegate();
            }

            _hideDelegate = null;
        });
    }

    private void SetNormalData()
    {
        // The thumbnail comes from the chosen row, while name and count come from seqReward.
        ResourceManager.Inst.LoadTexture(curData.RewardThumbImage(), (Texture tex) => {
            thumbnailImage.image = tex;
        });

        SetNameAndCountData();

        StartRandomEffect02();
    }

    /// <summary>
    /// The thumbnail follows the type held in seqReward: a fixed sprite for gold, crystal and
    /// ticket, and a loaded item texture for items.
    /// </summary>
    private void SetRandomData()
    {
        LSUIHandler.DailyReward reward = LSUIHandler.Inst.seqReward;

        switch (reward.type)
        {
            case LSUIHandler.DailyReward.DailyRewardType.Gold:
                thumbnailImage.SetTk2dImage("gold");
                break;

            case LSUIHandler.DailyReward.DailyRewardType.Crystal:
                thumbnailImage.SetTk2dImage("crystal");
                break;

            case LSUIHandler.DailyReward.DailyRewardType.Ticket:
                thumbnailImage.SetTk2dImage("ticket");
                break;

            case LSUIHandler.DailyReward.DailyRewardType.Item:
                ResourceManager.Inst.LoadTexture(DatatableManager.GetItemImageName(reward.id), (Texture tex) => {
                    thumbnailImage.image = tex;
                });
                break;
        }

        SetNameAndCountData();
    }

    private void SetNameAndCountData()
    {
        LSUIHandler.DailyReward reward = LSUIHandler.Inst.seqReward;
        int count = reward.count;

        switch (reward.type)
        {
            case LSUIHandler.DailyReward.DailyRewardType.Gold:
                nameLabel.text = LSUIHandler.GoldNameFormat(count);
                break;

            case LSUIHandler.DailyReward.DailyRewardType.Crystal:
                nameLabel.text = LSUIHandler.CrystalNameFormat(count);
                break;

            case LSUIHandler.DailyReward.DailyRewardType.Ticket:
                nameLabel.text = LSUIHandler.TicketNameFormat(count);
                break;

            case LSUIHandler.DailyReward.DailyRewardType.Item:
                nameLabel.text = LSUIHandler.ItemNameFormat(reward.id, count, false);
                // Only item rewards write the count label.
                countImageLabel.text = count.ToString();
                break;
        }
    }

    /// <summary>
    /// Sequence: sprite animation, white cover fades in over 0.1 seconds, reward data is swapped in
    /// while covered, a 0.1-second pause, the cover fades out, then the looping glow starts.
    /// </summary>
    private void StartRandomEffect01()
    {
        randomEffect01.gameObject.SetActive(true);
        randomEffect01.Play(0, () => {

            whiteView.ChangeAlphaAnimation(0.1f, 1.0f, UIView.AnimationCurveOption.Linear, () => {

                randomEffect01.gameObject.SetActive(false);

                SetRandomData();

                whiteView.PerformEvent(() => {

                    whiteView.ChangeAlphaAnimation(0.1f, 0.0f, UIView.AnimationCurveOption.Linear, () => {

                        StartRandomEffect02();
                    });
                }, 0.1f);
            });
        });
    }

    private void StartRandomEffect02()
    {
        randomEffect02.SetActive(true);

        Invoke("PlayRandomEffect02EmitImage", 0.0f);
        // The blings turn every 0.1 seconds until CancelInvoke stops them.
        InvokeRepeating("PlayRandomEffect02Blings", 0.1f, 0.1f);
    }

    private void PlayRandomEffect02EmitImage()
    {
        int gen = _effectGen;
        // Each full -360 turn takes 2 seconds and schedules the next only while the generation is
        // unchanged.
        randomEffect02EmitImage.ChangeRotateAnimation(2.0f, -360.0f, UIView.AnimationCurveOption.Linear, () => {

            if (gen == _effectGen)
                Invoke("PlayRandomEffect02EmitImage", 0.0f);
        });
    }

    private void PlayRandomEffect02Blings()
    {
        // Adds a random whole-degree turn from -180 to 179, since Random.Range with ints excludes
        // the maximum.
        randomEffect02Blings.transform.Rotate(0.0f, 0.0f, UnityEngine.Random.Range(-180, 180));
    }
}
