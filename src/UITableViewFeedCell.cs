/**
*	@file	UITableViewFeedCell.cs
*	@date	2014/09/18
*	@brief	フィードのお知らせ画面，戦闘ログ画面の1つのCell（外枠のみ）
*/

using UnityEngine;

/**
*	@brief	フィードログを表示するためのTableのCell
*/
public class UITableViewFeedCell : UITableViewCell
{
    [SerializeField]
    protected UIImageLabel leftTimeImageLabel;
    /// <summary>
    /// In the same units as LSHandler.Inst.serverTime, which UpdateTimeLabel divides by 1000 to get
    /// seconds.
    /// </summary>
    protected long _expireTime;

    private long _uidFeed;

    public virtual void SetData(LSHandler.Feed feed)
    {
        _uidFeed = feed.uidFeed;
        _expireTime = GetExpireTime();

        CancelInvoke("UpdateTimeLabel");
        // CancelInvoke comes first so a reused cell does not stack timers. Starting with a delay
        // of 0 fills the label at once, then it repeats every second.
        InvokeRepeating("UpdateTimeLabel", 0f, 1f);
    }

    public void SetNolimited()
    {
        CancelInvoke("UpdateTimeLabel");

        leftTimeImageLabel.text = "n";
    }

    protected virtual long GetExpireTime()
    {
        if(LSHandler.Inst.feeds.ContainsKey(_uidFeed) == false)
        {
            // A feed missing from LSHandler.Inst.feeds expires now, so the label shows 00:00:00.
            return LSHandler.Inst.serverTime;
        }

        return LSHandler.Inst.feeds[_uidFeed].iExpire;
    }

    protected void UpdateTimeLabel()
    {
        _expireTime = GetExpireTime();
        // An expiry of 0 means no time limit, so the timer stops.
        if (_expireTime == 0)
        {
            SetNolimited();
            return;
        }

        // Negative time is clamped to 0. A value of 3,723,000 becomes 3723 seconds and shows as
        // 01:02:03. Hours are not capped at 24.
        long restTime = (long)Mathf.Max(0f, _expireTime - LSHandler.Inst.serverTime);

        restTime = restTime / 1000;

        long h = restTime / (60 * 60);
        long m = (restTime % (60 * 60)) / 60;
        long s = restTime % 60;

        leftTimeImageLabel.text = string.Format("{0:00}:{1:00}:{2:00}", h, m, s);
    }
}
