/*
 * Sets up one logo screen from its data: the background colour, the logo offset and a request for
 * the image by ID. The texture is assigned whenever the loader's callback fires, which may be
 * after Show. Show and Hide only toggle the object.
 */
using UnityEngine;

public class CIObject : MonoBehaviour
{
    [SerializeField]
    private UIView _bakgroundView;

    [SerializeField]
    private UIImageView _logoImageView;

    public void SetCIData(LSUIHandler.CIData.Data data)
    {
        _bakgroundView.backgroundColor = data.backgroundColor;
        _logoImageView.MovePosition(data.offset_X, data.offset_Y);

        ResourceManager.Inst.LoadTextureByID(data.idImage, (Texture texture) 
        => 
        {
            _logoImageView.image = texture;
        });
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
