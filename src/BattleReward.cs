/*
 * Shows and hides a reward panel for a servant and three items, with short pop-in and pop-out
 * animations on mainView. Show turns the object on, starts loading the four textures, and sets the
 * servant name at once. Each image is assigned in its own callback once its texture has loaded.
 * Hide plays the reverse animation and turns the object off only when the fade-out completes, so
 * the panel stays active and visible until then.
 */
using UnityEngine;

public class BattleReward : MonoBehaviour
{
	public UIView mainView;
	public UIImageView servantImageView;
	public UILabel servantNameLabel;
	public UIImageView itemImageView01;
	public UIImageView itemImageView02;
	public UIImageView itemImageView03;
	/// <summary>
	/// Every id is turned into an image name through DatatableManager, and the matching image view
	/// is filled inside the load callback rather than on return.
	/// </summary>
	public void Show( int uidServant, int idItem01, int idItem02, int idItem03 )
	{
		this.gameObject.SetActive( true );

        ResourceManager.Inst.LoadTexture(DatatableManager.GetServantImageNameByUID(uidServant, ServantImageType.Thumb), delegate (UnityEngine.Texture tex) { this.servantImageView.image = tex; });
		this.servantNameLabel.text = DatatableManager.GetServantNameByUID( uidServant );

        ResourceManager.Inst.LoadTexture(DatatableManager.GetItemImageName(idItem01), delegate (UnityEngine.Texture tex) { this.itemImageView01.image = tex; });
        ResourceManager.Inst.LoadTexture(DatatableManager.GetItemImageName(idItem02), delegate (UnityEngine.Texture tex) { this.itemImageView02.image = tex; });
        ResourceManager.Inst.LoadTexture(DatatableManager.GetItemImageName(idItem03), delegate (UnityEngine.Texture tex) { this.itemImageView03.image = tex; });
        
		// The panel starts invisible and at 20% scale, so each call replays the animation from the
		// same starting state.
		this.mainView.alpha = 0.0f;
		this.mainView.transform.localScale = new Vector3( 0.2f, 0.2f, 1f );
	
		this.mainView.ChangeAlphaAnimation(
			0.25f
			, 1.0f
			, UIView.AnimationCurveOption.EaseIn
		);

		// The scale rises to 1.2 over 0.25 seconds and then settles to 1.0 over 0.15 seconds,
		// which gives the bounce. The alpha fade runs in parallel over the first 0.25 seconds.
		this.mainView.ChangeScaleAnimation(
			0.25f
			, 1.2f
			, 1.2f
			, UIView.AnimationCurveOption.EaseIn
			, ()=> {
				this.mainView.ChangeScaleAnimation(
					0.15f
					, 1f
					, 1f
					, UIView.AnimationCurveOption.EaseOut
				);
			}
		);


	}

	/// <summary>
	/// The panel swells to 1.2 first. Then it shrinks to 0.5 while fading to zero over 0.25
	/// seconds, and the object is deactivated in the fade's completion callback.
	/// </summary>
	public void Hide()
	{
        this.mainView.ChangeScaleAnimation(
            0.15f
            , 1.2f
            , 1.2f
            , UIView.AnimationCurveOption.EaseIn
            , () => {
							this.mainView.ChangeScaleAnimation(
								0.25f
								, 0.5f
								, 0.5f
								, UIView.AnimationCurveOption.EaseOut
							);
							
							this.mainView.ChangeAlphaAnimation(
								0.25f
								, 0f
								, UIView.AnimationCurveOption.EaseOut
								, () => {
									this.gameObject.SetActive( false );
								}
							);
						}
        );

	}

	void TappedBattleRewardView()
	{
		this.Hide();
	}
}
