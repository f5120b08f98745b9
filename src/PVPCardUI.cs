/*
 * Displays a PVP card in the UI. Init runs the base setup, hides the frame and requests the card
 * and frame textures. The loaded callbacks turn each texture into a centred sprite cut by the base
 * class's slice rects. Alpha is routed through a CanvasGroup, and pointer events go to optional
 * delegates. Releasing the card to the pool stops its coroutines and destroys the sprites it
 * created.
 */
using UnityEngine;
using UnityEngine.UI;

public class PVPCardUI : PVPCard
{
	[SerializeField]
	CanvasGroup m_CanvasGroup;

	public override float alpha
	{
		get { return m_CanvasGroup.alpha; }
		set { m_CanvasGroup.alpha = value; }
	}

	protected override void Awake()
	{
		base.Awake();

		// The alpha property reads and writes this CanvasGroup directly, so one is fetched or
		// added when none is assigned.
		if (m_CanvasGroup == null)
			m_CanvasGroup = gameObject.GetOrAddComponent<CanvasGroup>();
	}

	public override void OnInitializePoolObject()
	{
		base.OnInitializePoolObject();
	}

	public override void OnReleasePoolObject()
	{
		base.OnReleasePoolObject();

		StopAllCoroutines();

		// The images drop their sprites before the sprites this card created are destroyed, so no
		// image keeps a destroyed sprite.
		if (m_CardImage != null)
			m_CardImage.sprite = null;
		if (m_FrameImage != null)
			m_FrameImage.sprite = null;
		DestroyCreatedSprite(ref m_CreatedFrameSprite);
		DestroyCreatedSprite(ref m_CreatedCardSprite);
	}

	/// <summary>
	/// These hold sprites made by Sprite.Create in the texture callbacks. Each one is destroyed
	/// before it is replaced, and again on release.
	/// </summary>
	protected Sprite m_CreatedFrameSprite = null;
	protected Sprite m_CreatedCardSprite = null;

	public override Vector2 Size
	{
		get { return m_Rc.sizeDelta; }
	}

	/// <summary>
	/// 이미지를 카드로 틀어 쓸 시 필요.
	/// </summary>
	[SerializeField]
	protected Image m_CardImage;
	/// <summary>
	/// 이미지를 카드로 틀어 쓸 시 필요.
	/// </summary>
	[SerializeField]
	protected Image m_FrameImage;

	public Image CardImage
	{
		get { return m_CardImage; }
	}

	public Image FrameImage
	{
		get { return m_FrameImage; }
	}

	public delegate void DelegateCardEvent(PVPCardUI card);

	public DelegateCardEvent OnCardPointerDown;
	public DelegateCardEvent OnCardPointerUp;
	public DelegateCardEvent OnCardPointerClick;

	/// <summary>
	/// Each pointer method calls its delegate only when one is set, passing this card.
	/// </summary>
	public void OnPointerClick()
	{
		if (OnCardPointerClick != null)
			OnCardPointerClick(this);
	}

	public override void OnPointerDown()
	{
		if (OnCardPointerDown != null)
			OnCardPointerDown(this);
	}

	public void OnPointerUp()
	{
		if (OnCardPointerUp != null)
			OnCardPointerUp(this);
	}

	public virtual void LoadTextures()
	{
		LoadCardTexture(m_Actor.AlterServantTBL.CardImage);
		LoadFrameTexture(m_Actor.Class.ClassTBL.BigSizeImage);
	}

	public override void Init(PVPActor actor)
	{
		base.Init(actor);

		// The frame stays hidden until its texture has loaded and produced a sprite.
		if (m_FrameImage != null)
			m_FrameImage.gameObject.SetActive(false);

		LoadTextures();

	}

	public override void LoadFrameTexture(string path)
	{
		if (m_FrameImage != null)
		{
			base.LoadFrameTexture(path);
		}
		else
		{
			// With no frame image, nothing is requested and the frame is only recorded as loaded.
			m_isLoadedFrameTexture = true;
		}

	}

	public override void OnFrameTextureLoaded(Texture tex)
	{
		base.OnFrameTextureLoaded(tex);

		if (m_FrameImage != null)
		{
			DestroyCreatedSprite(ref m_CreatedFrameSprite);
			m_CreatedFrameSprite = Sprite.Create(tex as Texture2D, m_BigFrameSliceRect, new Vector2(0.5f, 0.5f));
			m_FrameImage.sprite = m_CreatedFrameSprite;
			// The frame becomes visible only once it holds a sprite.
			m_FrameImage.gameObject.SetActive(m_FrameImage.sprite != null);
		}

	}

	public override void OnCardTextureLoaded(Texture tex)
	{
		base.OnCardTextureLoaded(tex);

		DestroyCreatedSprite(ref m_CreatedCardSprite);
		// The card image is assumed to be assigned here, unlike the frame image, which is checked
		// for null.
		m_CreatedCardSprite = Sprite.Create(tex as Texture2D, m_SliceRect, new Vector2(0.5f, 0.5f));
		m_CardImage.sprite = m_CreatedCardSprite;
	}

}
