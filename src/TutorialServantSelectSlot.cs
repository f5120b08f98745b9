/*
 * Shows one servant card in the carousel, using the UIImageView and tap recognizer on the same
 * object. Awake caches both components, so SetData, SetActive and the animation calls depend on it
 * having run first.
 */
using UnityEngine;
using static _Datatable;

/*
 * 튜토리얼 서번트 선택 목록 하나에 대한 class
 */
public class TutorialServantSelectSlot : MonoBehaviour {

    private const float aniDuration = 0.3f;
    private Color activeColor = Color.white;
    /// <summary>
    /// Inactive slots are tinted grey with each channel at 150/255.
    /// </summary>
    private Color inactiveColor = new Color(150f / 255f, 150f / 255f, 150f / 255f, 1);
    private UIImageView servantImage;
    private UITapGestureRecognizer tapGestureRecognizer;
    
    private void Awake() {
        servantImage = GetComponent<UIImageView>();
        tapGestureRecognizer = GetComponent<UITapGestureRecognizer>();
    }

    public void SetData(int servantArousalID) {
        _Datatable.ServantArousal servantArousal = Datatable.Inst.dtServantArousal[servantArousalID];
        // The texture loads asynchronously, and the image is only set when the callback runs.
        ResourceManager.Inst.LoadTexture(servantArousal.CardImage, (tex) => {
            servantImage.image = tex;
        });
    }

    public void SetActive(bool active) {
        servantImage.backgroundColor = active ? activeColor : inactiveColor;
        // Turning off interaction and the tap recognizer means only the active slot can be tapped.
        servantImage.isUserInteractive = active;
        tapGestureRecognizer.enabled = active;
    }

    public void AddAnimation(Vector3 pos, Vector2 scale) {
        // Position and scale both animate linearly over 0.3 seconds.
        servantImage.ChangePositionAnimation(aniDuration, pos.x, pos.y, pos.z, UIView.AnimationCurveOption.Linear, null, null, 1);
        servantImage.ChangeScaleAnimation(aniDuration, scale.x, scale.y, UIView.AnimationCurveOption.Linear, null, null, 1);
    }

    public void StopAnimation() {
        servantImage.StopAllAnimation(true);
    }
}
