/*
 * Fills one pooled leaderboard row from a rank entry and the ranked player's reference data. It
 * sets the background by whether the row belongs to the local user, then the leader thumbnail,
 * deck thumbnails with class frames, the rank badge or text, and the name, score and BP. SetRank
 * chooses between a sprite badge and plain text, and OnReleasePoolObject clears the background
 * when the row goes back to its pool.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RankListItem : MonoPoolObject
{
    [SerializeField]
    private Image m_BackImage;

    [SerializeField]
    private List<Sprite> m_BackImageSources;

    [SerializeField]
    private Image m_RankImage;

    [SerializeField]
    private List<Sprite> m_RankImageSource;

    [SerializeField]
    private Image m_RankTextImage;

    [SerializeField]
    private STText m_RankText;

    [SerializeField]
    private STText m_UserNameText;

    [SerializeField]
    private STText m_ScoreText;

    [SerializeField]
    private STText m_BPText;

    [SerializeField]
    private PvpTumbnailFrameUI m_LeaderImage;

    [SerializeField]
    private List<PvpTumbnailFrameUI> m_SidainsList;

    public void Init(LSHandler.AlterSidianRPRankInfo._PVPRank info, LSHandler.PVPRefereceData refData)
    {
        // Index 0 marks the local user's own row; every other user gets index 1.
        if(info.user == LSHandler.Inst.user.uidUser)
        {
            m_BackImage.sprite = m_BackImageSources[0];
        }
        else
        {
            m_BackImage.sprite = m_BackImageSources[1];
        }

        m_LeaderImage.LoadCardTexture(Datatable.Inst.dtServant[refData.servantID].ThumbImage);

        // The pooled list collects the deck entries and is released at the end of Init.
        var listDeck = ListPool<int>.Get();

        // Only the first deck is shown; its non-zero entries are then used as keys into dtServant
        // and GetClass.
        refData.m_DecInfos[0].Deck.GetNotZero(ref listDeck);
        
        for(int i = 0; i < m_SidainsList.Count; ++i)
        {
            // Slots beyond the deck size are hidden, so a three-entry deck with five slots shows
            // slots 0 to 2 and hides 3 and 4.
            if(listDeck.Count > i)
            {
                m_SidainsList[i].gameObject.SetActive(true);
                var pvpClass = refData.GetClass(listDeck[i]);
                var dtServant = Datatable.Inst.dtServant[listDeck[i]];
                m_SidainsList[i].LoadCardTexture(dtServant.ThumbImage);
                m_SidainsList[i].LoadFrameTexture(pvpClass.ClassTBL.SmallSizeImage);
            }
            else
            {
                m_SidainsList[i].gameObject.SetActive(false);
            }
        }

        SetRank(info.rank);
        m_UserNameText.text = refData.sName;
        m_ScoreText.text = info.score.ToText();
        m_BPText.text = refData.GetBP(0).ToText();

        listDeck.ReleasePoolList<int>();
    }

    public void SetRank(int rank)
    {
        m_RankText.text = SUtil.Text(rank);

        // Ranks from 1 up to the number of badge sprites use sprite rank - 1, and higher ranks
        // show the text image instead. With three sprites, rank 3 uses index 2 and rank 4 falls
        // back to text; the rank text is set in both cases.
        if(m_RankImageSource.Count < rank)
        {
            m_RankImage.gameObject.SetActive(false);
            m_RankTextImage.gameObject.SetActive(true);
        }
        else
        {
            m_RankImage.gameObject.SetActive(true);
            m_RankImage.sprite = m_RankImageSource[rank - 1];
            m_RankTextImage.gameObject.SetActive(false);
        }
    }

    public override void OnReleasePoolObject()
    {
        base.OnReleasePoolObject();

        // Clears the background so a reused row does not show the previous entry's highlight
        // before the next Init.
        m_BackImage.sprite = null;
    }
}
