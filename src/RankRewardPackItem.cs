using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static _Datatable;

public class RankRewardPackItem : MonoPoolObject, IPointerClickHandler
{
    [SerializeField] Image m_Tumbnail;
    PvPPack m_Pack;

    public void Init(PvPPack pack)
    {
        m_Pack = pack;

        ResourceManager.Inst.LoadTexture(pack.PackImage, (tex) =>
        {
            m_Tumbnail.sprite = Sprite.Create((Texture2D)tex, new Rect(0, 0, tex.width, tex.height), Vector2.one * 0.5f);
        });
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        LSSceneLogicSingle<PVPRankingSceneLogic>.mThis.ShowDetailPack(m_Pack);
    }
}
