/*
 * Pooled list item that shows a PvP pack's image and, when clicked, asks the ranking scene to open
 * that pack's detail view.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static _Datatable;

public class RankRewardPackItem : MonoPoolObject, IPointerClickHandler
{
    [SerializeField] Image m_Tumbnail;
    PvPPack m_Pack;
    Sprite m_CreatedSprite;

    public void Init(PvPPack pack)
    {
        m_Pack = pack;

        ResourceManager.Inst.LoadTexture(pack.PackImage, (tex) =>
        {
            // Each load makes a new Sprite, so the one from the previous Init is destroyed first.
            if (m_CreatedSprite != null)
                UnityEngine.Object.Destroy(m_CreatedSprite);
            // Covers the whole texture, with the pivot at its center. The texture must be a
            // Texture2D.
            m_CreatedSprite = Sprite.Create((Texture2D)tex, new Rect(0, 0, tex.width, tex.height), Vector2.one * 0.5f);
            m_Tumbnail.sprite = m_CreatedSprite;
        });
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        LSSceneLogicSingle<PVPRankingSceneLogic>.mThis.ShowDetailPack(m_Pack);
    }
}
