/*
 * Battle button for one card's special skill. Awake caches the CanvasGroup and emblem loader that
 * Init and Show use, so it must run first. Init binds the card, subscribes to its OnReserved
 * event, and loads the thumbnail and class emblem. It also gives all three images a single
 * per-button copy of the grayscale material, so changing that copy does not affect other buttons.
 * UpdateFullRate then drives the gauge and grayscale. OnDestroy unsubscribes and destroys the
 * copy.
 */
using UnityEngine;
using UnityEngine.UI;

public class PvpSpecialSkillButton : MonoBehaviour
{
    [SerializeField] Image m_SpGaugeImage;
    [SerializeField] PvpTumbnailFrameUI m_ThumbNail;
    [SerializeField] Material m_GrayScaleMat;
    [SerializeField] GameObject m_ReservedEffect;
    [SerializeField] GameObject m_DeadMark;
    [SerializeField] Image m_ClassEmblem;

    UIImageEmblemLoader m_EmblemLoader;
    CanvasGroup m_Group;
    Material m_GrayMatInstance;
    PVPCardForBattle m_BattleCard;
    public PVPCardForBattle BattleCard
    {
        get { return m_BattleCard; }
        set { m_BattleCard = value; }
    }

    private void Awake()
    {
        m_Group = this.GetOrAddComponent<CanvasGroup>();
        m_EmblemLoader = m_ClassEmblem.GetOrAddComponent<UIImageEmblemLoader>();
        m_ClassEmblem.gameObject.SetActive(false);
    }

    public void Init(PVPCardForBattle _card)
    {
        m_SpGaugeImage.fillAmount = 0f;
        m_BattleCard = _card;
        // The null checks guard only the subscription. _card.Actor is read unconditionally below,
        // so _card must not be null.
        if(m_BattleCard != null && m_BattleCard.SpecialSkill != null)
        {
            m_BattleCard.SpecialSkill.OnReserved += OnReserverd;
        }
        m_DeadMark.SetActive(false);
        m_ThumbNail.Init(_card.Actor);

        m_ClassEmblem.gameObject.SetActive(true);
        m_EmblemLoader.LoadTexture(_card.Actor.Class.ClassTBL, UIImageEmblemLoader.SizeDef.Small);

        // When Init is called again, the previous copy is destroyed before a new one is made.
        if (m_GrayMatInstance != null)
        {
            Destroy(m_GrayMatInstance);
        }
        var mat = Instantiate(m_GrayScaleMat);
        m_GrayMatInstance = mat;
        m_ThumbNail.FrameImage.material = m_ThumbNail.CardImage.material = m_ClassEmblem.material = mat;
        Show(true);
    }

    public void OnCharDeath()
    {
        if(m_ReservedEffect != null)
        {
            m_ReservedEffect.SetActive(false);
        }
        m_SpGaugeImage.fillAmount = 0f;

        m_DeadMark.SetActive(true);
        // The dead mark starts at twice its size and shrinks to normal over 0.3 seconds.
        m_DeadMark.transform.localScale = Vector3.one * 2f;
        LeanTween.scale(m_DeadMark, Vector3.one, 0.3f);
    }

    private void OnDestroy()
    {
        if (m_BattleCard != null && m_BattleCard.SpecialSkill != null)
        {
            m_BattleCard.SpecialSkill.OnReserved -= OnReserverd;
        }
        if (m_GrayMatInstance != null)
        {
            Destroy(m_GrayMatInstance);
        }
    }

    public void OnClick()
    {
        // Clicks are passed on only while the card is alive.
        if(m_BattleCard!=null && m_BattleCard.isLive)
        {
            m_BattleCard.OnPointerDown();
        }
    }

    public void Show(bool Show)
    {
        // Only the alpha changes.
        m_Group.alpha = Show ? 1f : 0f;
    }


    public void OnReserverd(bool isReserverd)
    {
        if (m_ReservedEffect != null)
        {
            m_ReservedEffect.SetActive(isReserverd);
        }
    }

    public void UpdateFullRate(float fullrate)
    {
        // The gauge is the part still missing. For example, a rate of 0.25 gives a fill of 0.75
        // with the images gray, and a rate of 1 gives a fill of 0 with full color.
        m_SpGaugeImage.fillAmount = 1f - fullrate;
        if (fullrate >= 1f)
        {
            m_ThumbNail.CardImage.material.SetFloat("_GrayscaleAmount", 0f);
            m_ThumbNail.FrameImage.material.SetFloat("_GrayscaleAmount", 0f);
            m_ClassEmblem.material.SetFloat("_GrayscaleAmount", 0f);
        }
        else
        {
            m_ThumbNail.CardImage.material.SetFloat("_GrayscaleAmount", 1f);
            m_ThumbNail.FrameImage.material.SetFloat("_GrayscaleAmount", 1f);
            m_ClassEmblem.material.SetFloat("_GrayscaleAmount", 1f);
        }
    }
}
