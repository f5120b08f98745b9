/*
 * Sets up the intro screen. It hides the rating mark and, when the configured intro image exists
 * as a resource, loads it into both background views. It also bobs the logo up and down 6 units
 * every 1.2 s, with linear motion. The static fields keep the logo's y across instances: the first
 * instance records its placed y, and later ones start from the last y the animation reached.
 */
using UnityEngine;
public class IntroLogo : MonoBehaviour {

	static bool InitLogoImagePositionY = false;
	static float LogoImagePositionY = -1;
	
	[SerializeField]
	private UIImageView _introBackgroundImageView1;
	[SerializeField]
	private UIImageView _introBackgroundImageView2;
	[SerializeField]
	private UIImageView _logoImageView;

	[SerializeField]
	private GameObject _gameRatingMarkImageView;

	// Use this for initialization
	void Start ()
	{
		_gameRatingMarkImageView.SetActive(false);
		SetIntroImage();
		SetLogoImage();
	}
	
	private void SetIntroImage ()
	{
		if (ResourceManager.Inst.IsExistByID(LSUIHandler.Inst.introData.introImage)) {
			_introBackgroundImageView1.isUseClipping = _introBackgroundImageView2.isUseClipping = true;
		
			_introBackgroundImageView1.clippingRegionBottom = 512;
			_introBackgroundImageView2.clippingRegionTop = 512;

			ResourceManager.Inst.LoadTextureByID(LSUIHandler.Inst.introData.introImage, (UnityEngine.Texture texture) => {
				_introBackgroundImageView1.image = texture;
				_introBackgroundImageView2.image = texture;
			});
		}
	}
	
	private void SetLogoImage ()
	{
		_logoImageView.SetTk2dImage("logo");
		if (IntroLogo.InitLogoImagePositionY) {
			_logoImageView.transform.localPosition = new Vector3(
				_logoImageView.transform.localPosition.x, LogoImagePositionY, _logoImageView.transform.localPosition.z);	
		} else {
			LogoImagePositionY = _logoImageView.transform.localPosition.y;
			IntroLogo.InitLogoImagePositionY = true;
		}
		PlayAnimationLogoImage(true);
	}
	
	private void PlayAnimationLogoImage (bool isUP)
	{
		// Each leg moves 6 up or down from the current y, and completion starts the opposite leg,
		// so the logo swings between its start y and 6 above it.
		float goalPosisionY = isUP ? 
				 _logoImageView.transform.localPosition.y + 6: 
				 _logoImageView.transform.localPosition.y - 6;
				 
		_logoImageView.ChangePositionAnimation(1.2f, 
			_logoImageView.transform.localPosition.x, goalPosisionY, UIView.AnimationCurveOption.Linear, 
			new UIViewAnimationInfo.AnimationCompleteDelegateMethod(() => {
				PlayAnimationLogoImage(!isUP);
		}), new UIViewAnimationInfo.ApplyAnimationDelegateMethod((UIViewAnimationInfo animationInfo) => {
				// Recorded every frame so that the next IntroLogo resumes from the current point
				// of the bob.
				LogoImagePositionY = _logoImageView.transform.localPosition.y;
			}));
	}
}
