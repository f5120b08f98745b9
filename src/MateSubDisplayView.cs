/*
 * Shows one secondary mate: setData hides the apply button and requests the servant's battle
 * image, which is set when the texture callback runs.
 */
using UnityEngine;

public class MateSubDisplayView : MonoBehaviour
{
    [SerializeField]
    private UISlicedImageView backgroundImageView;

    [SerializeField]
    private UIButton applyButton;

    [SerializeField]
    private UIImageView mateSubServantImageView;

    public void setData(int servantId)
    {
        applyButton.gameObject.SetActive(false);
        ResourceManager.Inst.LoadTexture(DatatableManager.GetServantImageNameByID(servantId, ServantImageType.Battle),
            texture =>
            {
                mateSubServantImageView.image = texture;
            });
    }
}
