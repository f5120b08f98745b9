/*
 * Plays the makeup animation that turns a servant's earlier card image into its current one. Play
 * resets the view, picks both card images from the servant's ID and the step count, and runs the
 * clip in a coroutine. While _isPlaying is true a tap or Skip raises clip and particle speed to 5;
 * afterwards it hides the object and calls the hide delegate.
 */
using System.Collections;
using UnityEngine;

public class ServantMakeupPlayer : MonoBehaviour
{
    [SerializeField]
    private Animation _makeUpAnimation;
    [SerializeField]
    private UIImageView _beforeImageView;
    [SerializeField]
    private UIImageView _afterImageView;
    [SerializeField]
    private UIButton _snsBragButton;

    private long _uidServant;
    private const string MakeUpAnimationClipName = "Makeup01";
    private bool _isPlaying = false;
    private System.Action _hideDelegate;

    public static ServantMakeupPlayer Make(Transform parent)
    {
        ServantMakeupPlayer servantMakeupPlayer = Instantiate(Resources.Load<ServantMakeupPlayer>("prefab/animation/ServantMakeupPlayer"));
        var p = servantMakeupPlayer.transform.localPosition;
        servantMakeupPlayer.transform.parent = parent;
        servantMakeupPlayer.transform.localPosition = p;
        return servantMakeupPlayer;
    }

    public void SetHideDelegate(System.Action hideDelegate)
    {
        this._hideDelegate = hideDelegate;
    }

    public void Play(long uidServant, int count)
    {
        Init();
        this._uidServant = uidServant;
        // A UID not found in LSHandler.Inst.servants leaves the ID at 0.
        int idServant = 0;
        if (LSHandler.Inst.servants.ContainsKey(uidServant))
        {
            idServant = LSHandler.Inst.servants[uidServant].idServant;
        }

        // The before-image ID is idServant - count unless the last decimal digit is smaller than
        // count, in which case both images use the same ID. Example: 1023 with count 2 gives 1021;
        // with count 5, 3 - 5 < 0, so count becomes 0 and both show 1023.
        if ((idServant % 10 - count) < 0)
        {
            count = 0;
        }
        
        ResourceManager.Inst.LoadTexture(DatatableManager.GetServantImageNameByID(idServant - count, ServantImageType.Card), (texture) =>
        {
            _beforeImageView.image = texture;
        });

        ResourceManager.Inst.LoadTexture(DatatableManager.GetServantImageNameByID(idServant, ServantImageType.Card), (texture) =>
        {
            _afterImageView.image = texture;
        });

        SoundManager.Inst.PlayEffect(SoundEffect.N_SERVANT_MAKEUP);
        StartCoroutine(PlayAnimation());
    }

    public void Skip()
    {
        if (gameObject.activeInHierarchy)
        {
            TapBlockUpView(null);
        }
    }

    private void Hide()
    {
        gameObject.SetActive(false);

        if (this._hideDelegate != null)
        {
            this._hideDelegate();
        }
    }

    private void Init()
    {
        this._isPlaying = false;
        this._snsBragButton.gameObject.SetActive(false);
        // Both images are cleared so the previous pair does not show while the new textures load.
        this._beforeImageView.image = null;
        this._afterImageView.image = null;
        gameObject.SetActive(true);
    }

    private IEnumerator PlayAnimation()
    {
        _isPlaying = true;
        yield return 0;
        ChangeSpeed(1f);
        _makeUpAnimation.Play(MakeUpAnimationClipName);

        while (_makeUpAnimation.isPlaying)
        {
            yield return 0;
        }
        _isPlaying = false;
        // Speed returns to 1 when the clip ends, undoing any tap speed-up.
        ChangeSpeed(1f);
    }

    private void ChangeSpeed(float speed)
    {
        this._makeUpAnimation[MakeUpAnimationClipName].speed = speed;
        // Particle systems are searched on every call, inactive ones included, so newly added ones
        // are covered.
        var particles = this._makeUpAnimation.transform.GetComponentsInChildren<ParticleSystem>(true);

        for (int i = 0; i < particles.Length; ++i)
        {
            particles[i].playbackSpeed = speed;
        }
    }

    private void TapBlockUpView(UITapGestureRecognizer tapGestureRecognizer)
    {
        if (_isPlaying == true)
        {
            this.ChangeSpeed(5f);
        }
        else
        {
            Hide();
        }
    }

    private void TouchFacebookBragButton(UIButton button)
    {
        PopupManager.Inst.ShowSNSPopup(_uidServant);
    }

    // Animation Event 처리 method
    private void FireEvent(SSAnimationEventer.EventType eventType)
    {
        switch (eventType)
        {
            case SSAnimationEventer.EventType.SNS_Show_Brag_Button:
                this.ShowSNSButton();
                break;
        }
    }

    private void ShowSNSButton()
    {
        // Only rarity 4 and 5 show the share button.
        if (DatatableManager.GetServantRarityByUID(this._uidServant) > 3)
        {
            this._snsBragButton.gameObject.SetActive(true);
        }
    }
}
