/*
 * Shows a video ad feed row with a fixed thumbnail, the sender and the message, plus three sprite
 * animations: idle, success and fail. SetData shows only idle. After that, the first call to
 * PlaySuccessAnimation or PlayFailAnimation swaps idle for its result animation. Further calls are
 * ignored until SetData runs again.
 */
using UnityEngine;

public class UITableViewFeedVideoADCell : UITableViewFeedCell
{
    [SerializeField]
    private UIImageView operatorImageView;

    [SerializeField]
    private UILabel nameLabel;

    [SerializeField]
    private UILabel messageLabel;

    [SerializeField]
    private UISpriteAnimationImageView _adIdleSpriteAnimationImageView;

    [SerializeField]
    private UISpriteAnimationImageView _adSuccessSpriteAnimationImageView;

    [SerializeField]
    private UISpriteAnimationImageView _adFailSpriteAnimationImageView;

    private LSHandler.FeedCustomVideoAD _feedCustomVideoAD;

    public override void SetData(LSHandler.Feed feed)
    {
        _feedCustomVideoAD = feed as LSHandler.FeedCustomVideoAD;

        // leftTimeImageLabel is inherited from the base cell and gets a fixed string here.
        leftTimeImageLabel.text = "n";

        ResourceManager.Inst.LoadTexture(GameSetting.Inst.ExploreTeamThumbnail, (Texture tex) => 
            {
                operatorImageView.image = tex;
            });

        nameLabel.text = _feedCustomVideoAD.sender;

        messageLabel.text = _feedCustomVideoAD.message;

        // This resets the row to idle, which re-enables the guards in the two Play methods.
        _adIdleSpriteAnimationImageView.gameObject.SetActive(true);
        _adSuccessSpriteAnimationImageView.gameObject.SetActive(false);
        _adFailSpriteAnimationImageView.gameObject.SetActive(false);
    }

    public void PlaySuccessAnimation(System.Action endAnimationDelegate)
    {
        // Once either result animation is active, the call returns at once. Its
        // endAnimationDelegate is never invoked, so only the first result per SetData gets a
        // callback.
        if (_adSuccessSpriteAnimationImageView.gameObject.activeSelf ||
            _adFailSpriteAnimationImageView.gameObject.activeSelf)
        {
            return;
        }

        _adIdleSpriteAnimationImageView.gameObject.SetActive(false);
        _adSuccessSpriteAnimationImageView.gameObject.SetActive(true);
        _adSuccessSpriteAnimationImageView.Play(0, () => 
        {
            if (endAnimationDelegate != null)
            {
                endAnimationDelegate();
            }
        });
    }

    public void PlayFailAnimation(System.Action endAnimationDelegate)
    {
        // This uses the same guard as PlaySuccessAnimation: a second result after the first is
        // dropped along with its callback.
        if (_adSuccessSpriteAnimationImageView.gameObject.activeSelf ||
            _adFailSpriteAnimationImageView.gameObject.activeSelf)
        {
            return;
        }

        _adIdleSpriteAnimationImageView.gameObject.SetActive(false);
        _adFailSpriteAnimationImageView.gameObject.SetActive(true);
        _adFailSpriteAnimationImageView.Play(0, () => 
        {
            if (endAnimationDelegate != null)
            {
                endAnimationDelegate();
            }
        });
    }
}
