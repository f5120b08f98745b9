/*
 * Plays a sequence of rewards one at a time, with a tap needed between each one.
 * ShowRewardCoroutine handles the current entry and advances showIndex. It then sets
 * nextPlayAvailable and polls until TouchShowNextReward sets nextPlayOn. showFlag marks a running
 * sequence so that TouchShowPvpReward ignores repeat taps. A tap after the last reward hides
 * everything and deactivates the screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class PvpRewardScreen : MonoBehaviour {

    public AlterCardGetPlayer altercardSummonPlayer;
    public PVPCardUI pvpCardUI;

    public TresureBox tresureBox;

    public PvpRewardInfo rewardInfo;

    public enum RewardType
    {
        Card,
        Item,
        Point,
    }

    /// <summary>
    /// showIndex always points at the next entry to play, so the entry on screen is at showIndex -
    /// 1.
    /// </summary>
    int showIndex;
    bool showFlag;
    bool nextPlayAvailable;
    bool nextPlayOn;

    public List<Reward> rewardList = new List<Reward>();

    public class Reward
    {
        public RewardType rewardType;

        public void SetReward(RewardType rewardType)
        {
            this.rewardType = rewardType;
        }
    }

    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void ShowReward()
    {
        gameObject.SetActive(true);
        showIndex = 0;
        showFlag = true;

        rewardList.Clear();

        // A new Reward keeps the enum's default, the first value (Card), so this sequence always
        // plays two card rewards.
        rewardList.Add(new Reward());
        rewardList.Add(new Reward());

        PalyReward();
    }

    void PalyReward()
    {
        // The coroutine is started by its method name, so renaming ShowRewardCoroutine means
        // updating this string too.
        StartCoroutine("ShowRewardCoroutine");
    }

    IEnumerator ShowRewardCoroutine()
    {
        while (showIndex < rewardList.Count)
        {
            // Both flags are reset before each entry so that a tap during a card animation is
            // ignored.
            nextPlayAvailable = false;
            nextPlayOn = false;
            switch (rewardList[showIndex].rewardType)
            {
                case RewardType.Card:
                    {
                        ResourceManager.Inst.LoadTexture("servant/pvpcard/card_10264003.jpg", (Texture tex) => pvpCardUI.OnCardTextureLoaded(tex));
                        ResourceManager.Inst.LoadTexture("servant/frame/pvp_frame_01.png", (Texture tex) => pvpCardUI.OnFrameTextureLoaded(tex));
                        altercardSummonPlayer.Play(0, null);
                        // The reward info is shown only after the card animation reports it has
                        // stopped, which is checked every 0.1 seconds.
                        while (altercardSummonPlayer.isPlaying)
                        {
                            yield return new WaitForSeconds(0.1f);
                        }
                        ShowRewardInfo();
                        showIndex++;
                    }
                    break;
                case RewardType.Item:
                    {
                        showIndex++;
                    }
                    break;
                case RewardType.Point:
                    {
                        showIndex++;
                    }
                    break;
            }
            nextPlayAvailable = true;
            // The coroutine checks for the next tap only once per second, so the next reward can
            // start up to a second after the tap.
            while (nextPlayOn == false)
            {
                yield return new WaitForSeconds(1);
            }
        }
        showFlag = false;
    }

    public void ShowRewardInfo()
    {
        rewardInfo.gameObject.ChangeAlphaAnimation(0.03f, 1);
    }

    public void HideRewardInfo()
    {
        rewardInfo.gameObject.ChangeAlphaAnimation(0f, 0);
    }

    public void TouchShowPvpReward()
    {
        if (showFlag == true)
        {
            return;
        }
        ShowReward();
    }

    public void TouchShowNextReward()
    {
        if (nextPlayAvailable == false)
        {
            return;
        }

        // showIndex is at least 1 here, because nextPlayAvailable is set only after showIndex has
        // been incremented. With two rewards, the first tap hides card 0 and releases the
        // coroutine, and the second tap finds 2 < 2 false and closes the screen.
        if (showIndex < rewardList.Count)
        {
            switch (rewardList[showIndex - 1].rewardType)
            {
                case RewardType.Card:
                    {
                        rewardInfo.gameObject.ChangeAlphaAnimation(0f, 0);
                        altercardSummonPlayer.Hide();
                    }
                    break;
                case RewardType.Item:
                    {
                    }
                    break;
                case RewardType.Point:
                    {
                    }
                    break;
            }
            nextPlayAvailable = true;
            nextPlayOn = true;
        }
        else
        {
            tresureBox.Init();
            altercardSummonPlayer.Hide();
            rewardInfo.gameObject.ChangeAlphaAnimation(0f, 0);
            // showFlag is cleared here because deactivating the GameObject stops its coroutines,
            // so the coroutine never reaches its own reset.
            showFlag = false;
            gameObject.SetActive(false);
        }
    }
}
