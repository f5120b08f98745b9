/*
 * Runs the ether purification scene: it shows the ether balance and both summon prices, and sends
 * a summon request for the tapped button. On success it plays an EtherSummonPlayer, and that
 * player's hide callback opens the reward popup. The player is created once, under PlayerObject,
 * and reused. The button marker picks the summon kind (1 normal, 2 high, matching the titles in
 * SummonListView) and is kept in _SummonNumber for the reward popup and its retry.
 */
using UnityEngine;

public class PurifyLogic : LSSceneLogic {

    public UILabel titleLabel;
    public UIImageView backgroundImageView;
    public UILabel HighSummonPrice;
    public UILabel NomalSummonPrice;

    public UIButton HighItemButton;
    public UIButton NomalItemButton;
    public GameObject PlayerObject;

    [SerializeField]
    private UILabel EterCount;
    
    [SerializeField]
    private PurifyRwdPopupView _RwdPopupView;

    [SerializeField]
    private PurifyRwdItem _PurifyRewardItem;

    [SerializeField]
    public GameObject PaticlePowder;

    private EtherSummonPlayer _servantCardGetPlayer = null;

    private int _SummonNumber;

    protected override void SceneInit()
    {
        base.SceneInit();

        SceneManager.Inst.SetDefaultBackbuttonDelegate();

        CustomInit();
    }

	protected override void ShowAnimation (System.Action endOfShowAnimation, System.Action endedShowAnimationEvent)
    {
		base.ShowAnimation (endOfShowAnimation, delegate() {
        });
	}

	public override void DestroyScene ()
    {
        base.DestroyScene();
    }
    public override bool WillHideScene()
    {
        // The powder particles are switched off before the scene hides.
        PaticlePowder.SetActive(false);
        return base.WillHideScene();
    }


	public void RewardPopupEndAnimation()
	{
		// Passed to ShowReward as its end-of-animation callback, so Close stays disabled until the
		// popup has appeared.
		_PurifyRewardItem.CloseButton.isDisabled = false;
	}

	// Callback
	private void MakeServantCardGetPlayer()
	{
		// The player is built only once; later summons reuse it.
		if (_servantCardGetPlayer != null)
		{
			return;
		}

		_servantCardGetPlayer = EtherSummonPlayer.Make (PlayerObject.transform);
		_servantCardGetPlayer.SetHideDelegate (HideOfServantCardGetPlayer);
		// The player stays inactive until Play reactivates it.
		_servantCardGetPlayer.gameObject.SetActive (false);
	}

	private void HideOfServantCardGetPlayer()
	{
		RwdPopup ();
	}

    private void RwdPopup()
    {
        LSHandler.Reward findReward = null;
        // The loop keeps the last reward that matches etherSummon, or null if none match.
        foreach (LSHandler.Reward reward in LSHandler.Inst.rewards)
        {

            if (LSHandler.isCorrectReward(reward, "etherSummon"))
            {

                findReward = reward;

            }

        }
        // Close is disabled here and re-enabled by RewardPopupEndAnimation.
        _PurifyRewardItem.CloseButton.isDisabled = true;

        _PurifyRewardItem.ShowReward(findReward, _SummonNumber, RewardPopupEndAnimation);


        EterCount.text = LSHandler.Inst.user.iEther.ToString();

        SetSummonButtonState();
    }
    
    /// <summary>
    /// SummonButton 처리
    /// </summary>
    private void SetSummonButtonState()
    {
        // This only disables buttons; nothing here re-enables a button after ether falls below its
        // price.
        if (LSHandler.Inst.user.iEther < GameSetting.Inst.EtherSummonHighPrice)
        {
            HighItemButton.isDisabled = true;
        }
        if (LSHandler.Inst.user.iEther < GameSetting.Inst.EtherSummonBasicPrice)
        {
            NomalItemButton.isDisabled = true;
        }
    }
    /// <summary>
    /// 초기화
    /// </summary>
    private void CustomInit()
    {
        EterCount.text = LSHandler.Inst.user.iEther.ToString();

        HighSummonPrice.text = GameSetting.Inst.EtherSummonHighPrice.ToString();
        NomalSummonPrice.text = GameSetting.Inst.EtherSummonBasicPrice.ToString();
        SetSummonButtonState();
    }

 


    private void TouchBackButton()
    {
        SceneManager.Inst.BackSceneAsync();
    }

 

    /// <summary>
    /// 정화 버튼
    /// </summary>
    /// <param name="button"></param>
    private void TouchPurify(UIButton button)
    {
        _SummonNumber = button.marker;
        // The button is disabled while the request is pending so it cannot be sent twice; it is
        // re-enabled on either result.
        button.isDisabled = true;
        LSHandler.Inst.doetherSummon(_SummonNumber, delegate (object doSummonResult) 
        {
            button.isDisabled = false;
            if (doSummonResult == null)
            {
                // Play shows the animation without a background; its hide callback then calls
                // RwdPopup.
                MakeServantCardGetPlayer();
                _servantCardGetPlayer.Play(true);
            }
            else
            {


                // The server error code is turned into display text before the alert opens.
                SSAlertView.ShowConfirmAlertView(DatatableManager.GetServerErrorText((string)doSummonResult), null);


            }
           });
    }
    /// <summary>
    /// 리스트 목록 보여주는 버튼
    /// </summary>
    /// <param name="button"></param>
    private void SummonListView(UIButton button)
    {
        // Markers other than 1 or 2 do nothing.
        if (button.marker == 1)
        {
            _RwdPopupView.Show(button.marker, UIText.ATELIER_NOMALSUMMONRESULT_TITLE);
        }
        else if (button.marker == 2)
        {
            _RwdPopupView.Show(button.marker, UIText.ATELIER_HIGHSUMMONRESULT_TITLE);
        }
    }
}
