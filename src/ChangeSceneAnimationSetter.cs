/*
 * Chooses a scene-change effect class from the enum set in the Inspector and forwards Init, show
 * and hide calls to that effect. Every public entry first calls InitEffector, which creates the
 * effect lazily, so calls made before Awake still find one. The effect is built once and then
 * reused, which lets state saved by its Init, such as a start position, survive until the later
 * show or hide call. None maps to the base effect, whose steps complete at once.
 */
using UnityEngine;

public class ChangeSceneAnimationSetter : MonoBehaviour
{
	public enum ChangeSceneAnimationEffectorType
	{
		None = 0,
        SubTitle,
        ContentFrameView,
		ContentView,
		BackgroundImageView,
		RoundButton,
		HomeSubButton,
		MenuButton,
		FadeIn,
	}
	
	private UIView thisView;

	/// <summary>
	/// Read only when the effect is first created; changing it afterwards has no effect on the
	/// existing effector.
	/// </summary>
	[SerializeField] private ChangeSceneAnimationEffectorType type;

	private ChangeSceneAnimationEffector m_Effector;
	public ChangeSceneAnimationEffector Effector
	{
		get {
			return m_Effector;
		}
	}

	public void Awake ()
	{
		this.InitEffector ();
	}

	/// <summary>
	/// The effect's Init puts the object into its pre-show pose, for example zero scale, so it
	/// should run before ShowAnimation.
	/// </summary>
	public void Init ()
	{
		this.InitEffector ();

		if (m_Effector != null) 
		{
			m_Effector.Init ();
		}
	}

	public void ShowAnimation (System.Action endOfAnimation)
	{
		this.InitEffector ();

		if (m_Effector != null) 
		{
			m_Effector.ShowAnimation (endOfAnimation);
		}
	}

	public void HideAnimationBefore (System.Action endOfAnimation)
	{
		this.InitEffector ();
		
		if (m_Effector != null) 
		{
			m_Effector.HideAnimationBefore (endOfAnimation);
		}
	}

	public void HideAnimationAtfer (System.Action endOfAnimation)
	{
		this.InitEffector ();
		
		if (m_Effector != null) 
		{
			m_Effector.HideAnimationAtfer (endOfAnimation);
		}
	}

	void InitEffector ()
	{
		// Refetched on every call, but an already built effect keeps the view it was constructed
		// with.
		this.thisView = GetComponent<UIView>();

		// Returning here keeps the first effect instance and its saved state instead of replacing
		// it on each call.
		if (m_Effector != null) 
		{
			return;
		}

		// The effect receives this object's UIView, possibly null, and uses the RectTransform path
		// when it is missing.
		switch (this.type) {
		case ChangeSceneAnimationEffectorType.None:
			m_Effector = new ChangeSceneAnimationEffector (this.thisView, this.gameObject);
			break;
		case ChangeSceneAnimationEffectorType.SubTitle:
			m_Effector = new ChangeSceneSubTitleAnimationEffector (this.thisView, this.gameObject);
			break;
        case ChangeSceneAnimationEffectorType.ContentFrameView:
            m_Effector = new ChangeSceneContentFrameViewAnimationEffector(this.thisView, this.gameObject);
            break;
        case ChangeSceneAnimationEffectorType.ContentView:
			m_Effector = new ChangeSceneContentViewAnimationEffector (this.thisView, this.gameObject);
			break;
        case ChangeSceneAnimationEffectorType.BackgroundImageView:
            m_Effector = new ChangeSceneBackgroundImageViewAnimationEffector(this.thisView, this.gameObject);
            break;
        case ChangeSceneAnimationEffectorType.RoundButton:
			m_Effector = new ChangeSceneRoundButtonAnimationEffector (this.thisView, this.gameObject);
			break;
		case ChangeSceneAnimationEffectorType.HomeSubButton:
			m_Effector = new ChangeSceneHomeSubButtonAnimationEffector (this.thisView, this.gameObject);
			break;
		case ChangeSceneAnimationEffectorType.MenuButton:
			m_Effector = new ChangeSceneMenuButtonAnimationEffector (this.thisView, this.gameObject);
			break;
		case ChangeSceneAnimationEffectorType.FadeIn:
			m_Effector = new ChangeSceneFadeInAnimationEffector (this.thisView, this.gameObject);
			break;
		}
	}
}
