/*
 * Shows a looping sprite animation while loading. A random animation is chosen and started each
 * time the object is enabled and stopped when it is disabled. The isVisible property hides the
 * animation through alpha, so playback continues while it is invisible.
 */
using UnityEngine;
using System.Collections.Generic;

public class LoadingView : MonoBehaviour {

	[SerializeField] UISpriteAnimationImageView loadingSpriteAnimationImageView;
	[SerializeField] private List<UISpriteAnimation> loadingAnimations = new List<UISpriteAnimation>();
	
	private bool _isVisible = true;
	public bool isVisible
	{
		get
		{
			return _isVisible;
		}
		
		set
		{
			// Applying the alpha only on change avoids redundant writes.
			if (_isVisible != value) 
			{
				_isVisible = value;
				this.SetVisible();
			}
		}
	}
	
	void OnEnable ()
	{
		// The int overload excludes the upper bound, so the index falls in 0 to Count-1.
		this.loadingSpriteAnimationImageView.ChangeSpriteAnimiation (this.loadingAnimations[Random.Range(0, this.loadingAnimations.Count)]);
		this.loadingSpriteAnimationImageView.Play (0, null);
	}

    void OnDisable ()
	{
		this.loadingSpriteAnimationImageView.Stop ();
	}
	
	void SetVisible ()
	{
		this.loadingSpriteAnimationImageView.alpha = _isVisible ? 1 : 0;
	}
}
