/*
 * Shows a countdown label for event zones, updated once a second through InvokeRepeating.
 */
using UnityEngine;

public class ListSpotsEventTimer : MonoBehaviour
{

    /// <summary>
    /// Set when the component is created, 604800 seconds (one week) ahead of serverTime, in
    /// milliseconds.
    /// </summary>
    private long aTime = LSHandler.Inst.serverTime + 604800L * 1000;
    [SerializeField]
    private UIImageLabel EventTimeLabel;

    public void setData(int ZoneID)
    {
        // Any running timer is cancelled first, so repeated setData calls leave a single invoke
        // running.
        if (IsInvoking("UpdateTime"))
        {
            CancelInvoke("UpdateTime");
        }
        InvokeRepeating("UpdateTime", 0f, 1f);
        gameObject.SetActive(false);

        if (Datatable.Inst.dtZone.ContainsKey(ZoneID) && Datatable.Inst.dtZone[ZoneID].IsEvent != 0)
        {
            gameObject.SetActive(true);
        }
    }

    private long getTime()
    {
        long startServerTime = LSHandler.Inst.serverTime;
        long leftTime = aTime - startServerTime;

        // Converts milliseconds to whole seconds plus one, e.g. 1500 ms gives 2.
        return (leftTime / 1000) + 1;
    }

    private void UpdateTime()
    {
        long leftTime = getTime();
        // At zero or below the timer stops and the label shows 00:00:00.
        if (leftTime <= 0)
        {
            CancelInvoke("UpdateTime");
            leftTime = 0;
        }

        // For example, 3725 seconds shows 01:02:05; hours are not wrapped at 24.
        long hour = leftTime / 3600;
        long min = (leftTime % 3600) / 60;
        long sec = leftTime % 60;

        string time = string.Format("{0:00}:{1:00}:{2:00}", hour, min, sec);
        EventTimeLabel.text = time;
    }
}
