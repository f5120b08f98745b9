/*
 * Loads an item's thumbnail texture named in the item table and wraps its 128 by 128 region at the
 * origin in a sprite for the image.
 */
using UnityEngine;

public class UItemThumnail : MonoBehaviour {
	
	[SerializeField] public UnityEngine.UI.Image itemImage;
	Sprite m_CreatedSprite;

	private Rect m_SliceRect = new Rect(0, 0, 128, 128);

	private bool m_HasItem = false;
	private int m_RequestedItemId;
	
	private void Start () {
		if (!m_HasItem)
			SetThumnail(1000001);
	}

	private void Update () {
	
	}
	
	public void SetThumnail(int itemid)
	{
		m_HasItem = true;
		m_RequestedItemId = itemid;
		ResourceManager.Inst.LoadTexture( Datatable.Inst.dtItem[itemid].ThumbImage, (Texture tex) => {
			if (itemid != m_RequestedItemId)
				return;
			
			// The loaded texture is cast to Texture2D and the sprite's pivot is centred.
			if (m_CreatedSprite != null)
				UnityEngine.Object.Destroy(m_CreatedSprite);
			m_CreatedSprite = Sprite.Create( (Texture2D) tex, m_SliceRect, new Vector2( 0.5f, 0.5f));
			itemImage.sprite = m_CreatedSprite;
		});
	}

}
