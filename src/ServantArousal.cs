/*
 * Plays an awakening animation that shows a servant's battle image before and after awakening,
 * along with its card. Init works out the image names from the servant UID and the awakening
 * count. On the first call it also loads the animation and hooks its button frame; later calls
 * only swap textures. Play shows and starts it. When the animation named makeup ends,
 * EndOfArousalAnimation enables skip in touch mode, fires endOfAnimationDelegate and stops when
 * isAutoHide is set, or otherwise only fires the delegate.
 */
using UnityEngine;

public class ServantArousal : MonoBehaviour
{

    private const string ArousalLWFName = "makeup";

    [SerializeField]
    SimpleLwfObject arousalLWF = null;

    [SerializeField]
    UIButton skipButton = null;

    [SerializeField]
    UIButton facebookButton = null;

    [SerializeField]
    bool isUseTouchEvent = false;

    [SerializeField]
    bool isAutoHide = false;

    public delegate void EndOfAnimationDelegateMethod();

    public EndOfAnimationDelegateMethod endOfAnimationDelegate = null;

    string beforeArousalImageName = string.Empty;
    string AfterArousalImageName = string.Empty;
    string arousalCardImagName = string.Empty;

    long _uidServant = 0;

    bool _isInit = false;

    public void Init(long uidServant, int ArousalCount)
    {
        if (_isInit)
        {
            ChangeUIDServant(uidServant,ArousalCount);
        }
        else
        {
            MakeData(uidServant, ArousalCount);

            // The object is briefly activated so the animation can load, then hidden until Play.
            gameObject.SetActive(true);
            arousalLWF.LoadLWF();
            gameObject.SetActive(false);
            facebookButton.gameObject.SetActive(false);
            #region LWF Function
            arousalLWF.AddEventHandler("button",
                (movie, button) =>
                {
                    // The Facebook brag button appears only for rarity above 3.
                    if (DatatableManager.GetServantRarityByUID(_uidServant) > 3)
                    {
                        facebookButton.gameObject.SetActive(true);
                    }
                });
            #endregion

            _isInit = true;
        }
    }

    public void Play()
    {
        gameObject.SetActive(true);
        skipButton.gameObject.SetActive(isUseTouchEvent);
        skipButton.isDisabled = true;
        SoundManager.Inst.PlayEffect(SoundEffect.CARD_AROUSAL);
        arousalLWF.Play();
    }

    public void Stop()
    {
        arousalLWF.Stop();
        gameObject.SetActive(false);
    }

    private void ChangeUIDServant(long uidServant, int ArousalCount)
    {
        MakeData(uidServant, ArousalCount);
        arousalLWF.ChangeTexture("user01_atlas", beforeArousalImageName);
        arousalLWF.ChangeTexture("user02_atlas", AfterArousalImageName);
        arousalLWF.ChangeTexture("reward_card_atlas", arousalCardImagName);
        facebookButton.gameObject.SetActive(false);
    }

    private void MakeData(long uidServant, int ArousalCount)
    {
        _uidServant = uidServant;
        // The before image uses the current ID minus the count, allowed only up to the ID's last
        // digit; a larger count falls back to 0, which makes before and after the same image.
        // Example: ID 1023 with count 2 gives a before ID of 1021; with count 5, both images use
        // 1023.
        if (ArousalCount > (LSHandler.Inst.servants[_uidServant].idServant % 10))
        {
            ArousalCount = 0;
        }
        beforeArousalImageName = DatatableManager.GetServantImageNameByID(LSHandler.Inst.servants[_uidServant].idServant - ArousalCount, ServantImageType.Battle);
        AfterArousalImageName = DatatableManager.GetServantImageNameByID(LSHandler.Inst.servants[_uidServant].idServant, ServantImageType.Battle);
        arousalCardImagName = DatatableManager.GetServantImageNameByID(LSHandler.Inst.servants[_uidServant].idServant, ServantImageType.Card);
    }

    private void TouchSkipButton(UIButton button)
    {
        if (endOfAnimationDelegate != null)
        {
            endOfAnimationDelegate();
        }
        if (isAutoHide)
        {
            Stop();
            gameObject.SetActive(false);
        }
    }
    private void TouchFacebookBragButton(UIButton button)
    {
        PopupManager.Inst.ShowSNSPopup(_uidServant);
    }
    /// <summary>
    /// Replaces placeholder texture names with the before, after and card images and the awakening
    /// UI image; the UI placeholder shares its name with the animation.
    /// </summary>
    private void LWFDataCallback(LWF.Data data)
    {
        foreach (LWF.Format.Texture texture in data.textures)
        {
            if (texture.filename == "reward_card_atlas")
            {
                texture.filename = arousalCardImagName;
            }
            else if (texture.filename == "user01_atlas")
            {
                texture.filename = beforeArousalImageName;
            }
            else if (texture.filename == "user02_atlas")
            {
                texture.filename = AfterArousalImageName;
            }
            else if (texture.filename == ArousalLWFName)
            {
                texture.filename = DatatableManager.GetUIImage(UIImageEnum.AROUSAL_CARD_UI);
            }
        }
    }
    private void EndOfLwf(SimpleLwfObject lwf)
    {
        if (lwf.lwf.name == ArousalLWFName)
        {
            EndOfArousalAnimation();
        }
    }

    private void EndOfArousalAnimation()
    {
        // isUseTouchEvent takes priority over isAutoHide; in touch mode the delegate waits for the
        // skip button.
        if (isUseTouchEvent)
        {
            skipButton.isDisabled = false;
        }
        else if (isAutoHide)
        {
            if (endOfAnimationDelegate != null)
            {
                endOfAnimationDelegate();
            }
            Stop();
        }
        else
        {
            if (endOfAnimationDelegate != null)
            {
                endOfAnimationDelegate();
            }
        }
    }
}
