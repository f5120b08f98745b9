/*
 * Animates a popup in and out with LeanTween and toggles a blocking image while it is open.
 * HidePopup slides the popup off and then snaps it back to its original position, so the next
 * ShowPopup starts from there.
 */
using UnityEngine;

public class uPopup : MonoBehaviour {

    public UnityEngine.UI.Image blockImage;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void ShowPopup()
    {
        Vector3 originPos = this.transform.localPosition;
        Vector3 movePos = Vector3Pool.Get(this.transform.localPosition.x, -40, this.transform.localPosition.z);
        blockImage.gameObject.SetActive(true);
        // Alpha and position are set instantly with a zero duration, so the popup always fades in
        // from transparent and rises from y = -40, whatever its previous state.
        LeanTween.alpha(this.gameObject, 0f, 0f);
        LeanTween.moveLocal(this.gameObject, movePos, 0);
        LeanTween.alpha(this.gameObject, 1f, 0.3f);
        LeanTween.moveLocal(this.gameObject, originPos, 0.3f);
        Vector3Pool.Release(movePos);
    }

    public void HidePopup()
    {
        Vector3 vector3Value = Vector3Pool.Get(this.transform.localPosition.x, -900, this.transform.localPosition.z);

        // The current position is captured before the slide so that it can be restored once the
        // popup is hidden.
        Vector3 currentPosition = this.transform.localPosition;

        LeanTween.moveLocal(this.gameObject, vector3Value, 0.3f);
        // This delay matches the 0.3 second slide, so the block image is removed and the position
        // restored only after the popup has left the screen.
        LeanTween.delayedCall(0.3f, () =>
        {
            blockImage.gameObject.SetActive(false);
            LeanTween.moveLocal(this.gameObject, currentPosition, 0);
            Vector3Pool.Release(vector3Value);
        });
    }
}
