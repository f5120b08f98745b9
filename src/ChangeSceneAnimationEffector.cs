/*
 * Base effect for scene-change animations on one UI object. It keeps the UIView, the GameObject
 * and its RectTransform for subclasses, and each default step simply invokes its completion
 * callback at once, so a subclass overrides only the steps it actually animates.
 */
using UnityEngine;

public class ChangeSceneAnimationEffector
{
    protected UIView thisView;
    protected GameObject gameObject;
    protected RectTransform rectTransform;

    public ChangeSceneAnimationEffector(UIView view, GameObject gameObject)
	{
        this.thisView = view;
        this.gameObject = gameObject;
        // Null when the object has no RectTransform; subclasses test it after thisView before
        // touching it.
        this.rectTransform = gameObject.GetComponent<RectTransform>();
    }

	public virtual void Init ()
	{	}

	public virtual void ShowAnimation (System.Action endOfAnimation)
	{
		if (endOfAnimation != null)
		{
			endOfAnimation();
		}
	}

	public virtual void HideAnimationBefore (System.Action endOfAnimation)
	{
		if (endOfAnimation != null)
		{
			endOfAnimation();
		}
	}

	public virtual void HideAnimationAtfer (System.Action endOfAnimation)
	{
		if (endOfAnimation != null)
		{
			endOfAnimation();
		}
	}
}
