/*
 * Serves as the base for a pooled PVP card. It holds the actor the card represents, exposes that
 * actor's skills and tracks whether the card and frame textures have arrived. LoadCardTexture and
 * LoadFrameTexture first clear a loaded flag and then request the texture from ResourceManager.
 * The matching On...TextureLoaded callback sets the flag again, so IsLoadedEndTextures turns true
 * once both have arrived. Subclasses override the texture callbacks, alpha, Size and the hide
 * routine to do the actual drawing, and pool release resets the flags, alpha and actor.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PVPCard : MonoPoolObject
{
    #region Component

    [SerializeField]
    protected Transform m_CardPivot;

    #endregion

    #region Member

    protected PVPActor m_Actor;

    protected bool AllowTextureSet = false;

    #endregion

    #region LoadTexture
    protected bool m_isLoadedCardTexture = false;
    protected bool m_isLoadedFrameTexture = false;
    public bool IsLoadedEndTextures => m_isLoadedCardTexture && m_isLoadedFrameTexture;
    /// <summary>
    /// Here alpha is a plain stored value. The 2D subclasses route it to their renderers, which is
    /// why release setting it to 1 restores full opacity there.
    /// </summary>
    public virtual float alpha
    {
        get;
        set;
    }
    #endregion

    #region Property

    public virtual Vector2 Size => Vector2.zero;

    #endregion

    #region CW Function

    public Coroutine HideTransparent(float time, bool bDestroy = false)
    {
        return StartCoroutine(HideTransparentRoutine(time, bDestroy));
    }
    /// <summary>
    /// The default does nothing but wait one frame; subclasses supply the fade.
    /// </summary>
    protected virtual IEnumerator HideTransparentRoutine(float time, bool bDestroy)
    { yield return null; }
    #endregion

    #region Skill

    public SkillRef NormalSkill
    { get { if (m_Actor != null) return m_Actor.NormalSkill; return null; } }
    public SkillRef SpecialSkill
    { get { if (m_Actor != null) return m_Actor.SpecialSkill; return null; } }

    public PVPActor Actor => m_Actor;
    #endregion

    #region Override
    public override void OnInitializePoolObject() { 
        base.OnInitializePoolObject();
        AllowTextureSet = true;
    }
    /// <summary>
    /// Clearing the loaded flags keeps a reused card from reporting old textures as ready, and the
    /// actor reference is dropped with them.
    /// </summary>
    public override void OnReleasePoolObject()
    {
        base.OnReleasePoolObject();

        AllowTextureSet = false;
        m_isLoadedCardTexture = m_isLoadedFrameTexture = false;
        alpha = 1f;
        m_Actor = null;
    }

    /// <summary>
    /// Sprites made with Sprite.Create are separate objects that must be destroyed explicitly. The
    /// ref parameter lets the caller's field be nulled in the same call, so a second call does
    /// nothing.
    /// </summary>
    protected static void DestroyCreatedSprite(ref Sprite sprite)
    {
        if (sprite != null)
            Object.Destroy(sprite);
        sprite = null;
    }
    #endregion

    #region Virtual
    public virtual void OnPointerDown() {
    }
    #endregion

    #region Card Setting
    public virtual void OnCardTextureLoaded(Texture tex) {
        m_isLoadedCardTexture = true;
    }
    public virtual void OnFrameTextureLoaded(Texture tex)
    {
        m_isLoadedFrameTexture = true;
    }

    /// <summary>
    /// The flag is cleared before the request, so IsLoadedEndTextures stays false until this load's
    /// callback runs.
    /// </summary>
    public void LoadCardTexture(string path)
    {
        m_isLoadedCardTexture = false;
        LoadTexture(path, OnCardTextureLoaded);
    }
    public virtual void LoadFrameTexture(string path)
    {
        m_isLoadedFrameTexture = false;
        LoadTexture(path, OnFrameTextureLoaded);
    }
    void LoadTexture(string path, Del.Texture1 cb)
    {
        ResourceManager.Inst.LoadTexture(path, (tex) =>
        {
            if (cb != null)
                cb(tex);
        });
    }
    #endregion

    /// <summary>
    /// This requires a non-null actor with a NormalSkill. It clears the reserved flag on both
    /// skills so that TryDoSkill in the battle card can reserve them afresh.
    /// </summary>
    public virtual void Init(PVPActor _actor)
    {
        m_Actor = _actor;

        _actor.NormalSkill.IsReserved = false;
        if (_actor.SpecialSkill != null)
            _actor.SpecialSkill.IsReserved = false;
    }
    #region Define
    public static Rect m_BigFrameSliceRect = new Rect(0, 0, 512, 512);
    // Texture Slice Sizes.
    public static Rect m_SliceRect = new Rect(0, 0, 512, 512);
    public static Rect m_ThumbSliceRect = new Rect(0, 0, 128, 128);
    public static Rect m_ThumbFrameSliceRect = new Rect(0, 0, 110, 110);

    public static Rect m_EmblemSmallSliceRect = new Rect(0, 0, 32, 32);
    public static Rect m_EmblemBigSliceRect = new Rect(0, 0, 128, 128);

    /// <summary>
    /// Unity rects start at the bottom-left, so on a 512x512 texture this band covers rows 112 to
    /// 512 and the next one covers the bottom 112 rows; together they split the image into two
    /// strips.
    /// </summary>
    public static Rect m_BattleImageBigSliceRect = new Rect(0, 112, 512, 400);
    public static Rect m_BattleImageDirectionSliceRect = new Rect(0, 0, 512, 112);


    // Original Sizes.
    public static Vector2 m_CardOriginalSize = new Vector2(640, 906);
    public static Vector2 m_FrameOriginalSize = new Vector2(740, 1024);
    #endregion
}
