/*
 * Fills one row of the PVP rank-reward list. Init returns any pack items left from earlier use to
 * the pool and sets the rank group title. It then adds a pooled pack item under the pivot for each
 * pack ID listed in the row.
 */
using UnityEngine;
using UnityEngine.UI;

public class PVPRankRewardListItem : MonoPoolObject
{
    #region UnityCallback
    [SerializeField]
    STText m_TitleText = null;
    [SerializeField]
    Transform m_PackItemsPivot = null;
    #endregion

    #region Method
    public void Init(_Datatable.PvPRankRwd rwd)
    {
        var resetItems = ListPool<RankRewardPackItem>.Get();
        m_PackItemsPivot.GetChildrens(ref resetItems);
        for (int n = 0; n < resetItems.Count; ++n)
            resetItems[n].ReleasePoolObject();
        ListPoolHelper.ReleasePoolList(resetItems);
        if (m_TitleText != null)
        {
            m_TitleText.text = rwd.RankGroup;
        }

        var buf = ListPool<int>.Get();
        // PackID is split on commas into the pooled int list. IDs that are missing from the pack
        // table produce no item.
        rwd.PackID.GetInts(',', ref buf);

        for (int n = 0; n < buf.Count; ++n)
        {
            if (Datatable.Inst.dtPvPPack.TryGetValue(buf[n], out _Datatable.PvPPack pack))
            {
                var item = MonoPoolObject.Get<RankRewardPackItem>();
                item.Init(pack);
                m_PackItemsPivot.AddChild(item);
            }
        }
        ListPoolHelper.ReleasePoolList(buf);
    }
    #endregion


}
