/*
 * Darkens both the icon and its background while pressed, and restores them to white when the
 * touch ends, whether it ends inside or outside.
 */
using UnityEngine;
using UnityEngine.UI;

public class IconButton : MonoBehaviour
{
    [SerializeField]
    private UIImageView iconImageView;

    [SerializeField]
    private UIImageView iconBackgroundImageView;

    private Color basicColor = new Color(1.0f, 1.0f, 1.0f);
    /// <summary>
    /// This is the press tint at 40 percent on each channel, against 1.0 for basicColor; alpha
    /// stays at 1 for both.
    /// </summary>
    private Color touchColor = new Color(0.4f, 0.4f, 0.4f);

    private void TouchUpInside()
    {
        iconImageView.backgroundColor = basicColor;
        iconBackgroundImageView.backgroundColor = basicColor;
    }

    private void TouchUp()
    {
        iconImageView.backgroundColor = basicColor;
        iconBackgroundImageView.backgroundColor = basicColor;
    }

    private void TouchDown()
    {
        iconImageView.backgroundColor = touchColor;
        iconBackgroundImageView.backgroundColor = touchColor;
    }
}
