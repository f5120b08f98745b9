/*
 * Shows a PVP class emblem on an Image. The image path and slice rect are chosen by size, the
 * texture is loaded asynchronously, and each callback builds a centred sprite from the slice. The
 * target image defaults to the Image on the same object.
 */
using UnityEngine;
using STExtensions;
using UnityEngine.UI;

public class UIImageEmblemLoader : MonoBehaviour
{
    public enum SizeDef
    {
        Small,
        Big
    }

    [SerializeField]
    private Image       m_TargetImage;                                           // 사용할 이미지
    Sprite m_CreatedSprite;


    public Image TargetImage
    {
        get { return m_TargetImage; }
        set { m_TargetImage = value; }
    }

    void Awake()
    {
        if (m_TargetImage == null)
        {
            m_TargetImage = GetComponent<Image>();
        }
    }

    public void LoadTexture(_Datatable.PvPServantClass ClassTBL, SizeDef _size)
    {
        string _path = (_size == SizeDef.Big) ? ClassTBL.EmblemBigSizeImage : ClassTBL.EmblemSmallSizeImage;
        Rect  _rt  = ( _size == SizeDef.Big ? PVPCard.m_EmblemBigSliceRect : PVPCard.m_EmblemSmallSliceRect);

        // An empty path hides the image. Otherwise the image stays visible with its previous
        // sprite until the texture arrives.
        m_TargetImage.gameObject.SetActive(!_path.IsEmpty());

        ResourceManager.Inst.LoadTexture(_path, (Texture tex) =>
        {
            // The sprite made by the previous load is destroyed before a new one is built, so
            // repeated loads keep at most one created sprite. The cast requires the loaded texture
            // to be a Texture2D.
            if (m_CreatedSprite != null)
                UnityEngine.Object.Destroy(m_CreatedSprite);
            m_CreatedSprite = Sprite.Create((Texture2D)tex, _rt, new Vector2(0.5f, 0.5f));
            m_TargetImage.sprite = m_CreatedSprite;
        });
    }
}
