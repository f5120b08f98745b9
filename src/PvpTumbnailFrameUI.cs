/*
 * Small-card variant of PVPCardUI. It loads the thumbnail and small frame images, cuts them with
 * the thumbnail slice rects and writes the grade and enchant text. The frame sprite set in the
 * inspector is kept from Awake so RestoreFrame can put it back.
 */
using UnityEngine;
using UnityEngine.UI;

public class PvpTumbnailFrameUI : PVPCardUI
{
	[SerializeField]
	STText m_GradeEnchantText;

	Sprite m_DefaultFrameSprite;

	protected override void Awake()
	{
		base.Awake();

		// The default sprite is captured here, before any loaded texture replaces it.
		if (m_FrameImage != null)
			m_DefaultFrameSprite = m_FrameImage.sprite;
	}

	public void RestoreFrame()
	{
		if (m_FrameImage != null)
		{
			m_FrameImage.sprite = m_DefaultFrameSprite;
		}
	}

	public Image TumbnailImage { get { return CardImage; } }

	public override void LoadTextures()
	{
		if (m_GradeEnchantText != null)
			m_GradeEnchantText.text = SUtil.Format(" {0}  +{1}", m_Actor.Class.GradeText, m_Actor.Class.iEnchantLV);

		LoadCardTexture(m_Actor.AlterServantTBL.ThumbImage);
		LoadFrameTexture(m_Actor.Class.ClassTBL.SmallSizeImage);
	}

	public override void OnFrameTextureLoaded(Texture tex)
	{
		// This replaces the parent's handler instead of extending it, so only the thumbnail frame
		// rect is applied.
		if (m_FrameImage != null)
		{
			DestroyCreatedSprite(ref m_CreatedFrameSprite);
			m_CreatedFrameSprite = Sprite.Create(tex as Texture2D, m_ThumbFrameSliceRect, new Vector2(0.5f, 0.5f));
			m_FrameImage.sprite = m_CreatedFrameSprite;
			m_FrameImage.gameObject.SetActive(m_FrameImage.sprite != null);
		}
	}

	public override void OnCardTextureLoaded(Texture tex)
	{
		DestroyCreatedSprite(ref m_CreatedCardSprite);
		m_CreatedCardSprite = Sprite.Create(tex as Texture2D, m_ThumbSliceRect, new Vector2(0.5f, 0.5f));
		m_CardImage.sprite = m_CreatedCardSprite;
	}
}
