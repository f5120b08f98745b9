/*
 * Shows a loading popup with a message and plays one sprite animation picked at random from the
 * configured list. The UIText overload looks up the text and passes it to the string overload.
 * Hide only runs the popup hide animation.
 */
using UnityEngine;
using System.Collections.Generic;

public class LoadingMessageView : MonoBehaviour
{
    [SerializeField]
    private UIView _thisView = null;
    [SerializeField]
    private UISpriteAnimationImageView _loadingSpriteAnimationImageView = null;
    [SerializeField]
    private UILabel _messageLabel = null;
    [SerializeField]
    private List<UISpriteAnimation> _loadingAnimations = new List<UISpriteAnimation>();
    
    public void Show(UIText idText)
    {
        Show(DatatableManager.GetUIText(idText));
    }
    
    public void Show(string message)
    {
        AnimationEffect.PopupShowAnimation(_thisView);

        _messageLabel.text = message;

        // Integer Random.Range excludes its upper bound, so with three animations it picks index
        // 0, 1 or 2.
        _loadingSpriteAnimationImageView.ChangeSpriteAnimiation(_loadingAnimations[Random.Range(0, _loadingAnimations.Count)]);
        _loadingSpriteAnimationImageView.Play();
    }

    public void Hide()
    {
        AnimationEffect.PopupHideAnimation(_thisView);
    }
}
