/*
 * Switches between two views with a pair of tab buttons. Each Show method swaps both button
 * sprites and activates only its own view, and Start shows the first view.
 */
using UnityEngine;

public class SummonTwoTapButtonView : MonoBehaviour {

    public GameObject firstView;
    public GameObject secondView;
    public UnityEngine.UI.Image secondButtonImage;
    public UnityEngine.UI.Image firstButtonImage;
    public Sprite leftTapOnImage;
    public Sprite leftTapOffImage;
    public Sprite rightTapOnImage;
    public Sprite rightTapOffImage;

    // Use this for initialization
    void Start () {
        ShowFirstView();
    }

    public void ShowFirstView()
    {
        secondButtonImage.sprite = rightTapOffImage;
        firstButtonImage.sprite = leftTapOnImage;

        firstView.SetActive(true);
        secondView.SetActive(false);
    }

    public void ShowSecondView()
    {
        secondButtonImage.sprite = rightTapOnImage;
        firstButtonImage.sprite = leftTapOffImage;
        firstView.SetActive(false);
        secondView.SetActive(true);
    }
}
