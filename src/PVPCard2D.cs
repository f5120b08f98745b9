/*
 * Draws a card with two SpriteRenderers, one for the card art and one for the frame. Each loaded
 * texture is turned into a sprite the card owns, and that sprite is destroyed when it is replaced
 * or when the card goes back to the pool. Alpha writes go to both renderers and Size comes from
 * the collider's world bounds. The hide routine fades alpha from 1 to 0 with LeanTween and can
 * return the card to the pool when the fade ends.
 */
using System.Collections;
using UnityEngine;

public class PVPCard2D : PVPCard
{
    #region Unity Callabck

    [SerializeField]
    protected SpriteRenderer m_FrameRenderer = null;
    [SerializeField]
    protected SpriteRenderer m_CardRenderer = null;
    [SerializeField]
    protected BoxCollider2D m_Collider = null;

    float m_ScaleFactor = 15;
    Sprite m_CreatedFrameSprite = null;
    Sprite m_CreatedCardSprite = null;
    #endregion

    #region Property
    public override float alpha
    {
        get { return m_CardRenderer.color.a; }
        set
        {
            m_CardRenderer.SetAlpha(value);
            m_FrameRenderer.SetAlpha(value);
        }
    }
    #endregion

    #region Override
    public override void OnInitializePoolObject()
    {
        base.OnInitializePoolObject();
    }

    /// <summary>
    /// Base release runs first and sets alpha to 1 on the renderers. The sprites are then detached
    /// from the renderers before the created ones are destroyed.
    /// </summary>
    public override void OnReleasePoolObject()
    {
        base.OnReleasePoolObject();
        m_FrameRenderer.sprite = null;
        m_CardRenderer.sprite = null;
        DestroyCreatedSprite(ref m_CreatedFrameSprite);
        DestroyCreatedSprite(ref m_CreatedCardSprite);
    }
    #endregion
    #region Property

    public override Vector2 Size { get {
            if(m_Collider != null)
                return m_Collider.bounds.size;
            return Vector2.zero;
        } }

    #endregion

    #region CW Function
    /// <summary>
    /// The coroutine finishes only when the tween id stops tweening, so a caller yielding on
    /// HideTransparent waits for the whole fade.
    /// </summary>
    protected override IEnumerator HideTransparentRoutine(float time, bool bDestroy) 
    {
        int tween = LeanTween.value(gameObject, 1, 0, time).setOnUpdate((float a) =>
        {
            alpha = a;
        }).setOnComplete(() =>
        {
            if (bDestroy)
                this.ReleasePoolObject();
        }).uniqueId;

        while (ExtendMethod.IsTweening(tween))
            yield return null;
    }
    #endregion

    public override void OnPointerDown() {
    }

    /// <summary>
    /// The previous frame sprite is destroyed before a new one is cut from the 512x512 slice with a
    /// centred pivot, so repeated loads do not pile up sprites.
    /// </summary>
    public override void OnFrameTextureLoaded(Texture tex)
    {
        base.OnFrameTextureLoaded(tex);
        DestroyCreatedSprite(ref m_CreatedFrameSprite);
        m_CreatedFrameSprite = Sprite.Create((tex as Texture2D), PVPCard.m_BigFrameSliceRect, new Vector2(0.5f,0.5f));
        m_FrameRenderer.sprite = m_CreatedFrameSprite;
    }

    public override void OnCardTextureLoaded(Texture tex)
    {
        base.OnCardTextureLoaded(tex);
        DestroyCreatedSprite(ref m_CreatedCardSprite);
        m_CreatedCardSprite = Sprite.Create((tex as Texture2D), PVPCard.m_SliceRect, new Vector2(0.5f, 0.5f));
        m_CardRenderer.sprite = m_CreatedCardSprite;
    }
    #region InnerClasses

    /// <summary>
    /// Forwards Unity's OnMouseDown, which fires on clicks over this object's collider, to the
    /// parent card's OnPointerDown. Nothing happens until Parent has been set.
    /// </summary>
    public class CardEvent : MonoBehaviour
    {
        PVPCard m_Parent;
        public PVPCard Parent { set { m_Parent = value; } }

        void OnMouseDown()
        {
            if (m_Parent != null)
                m_Parent.OnPointerDown();
        }
    }
    #endregion
}
