/*
 * Plays the result sequence for one forest attempt. Play resets both result objects, stores the
 * servant uid and starts a coroutine. The coroutine waits a frame, shows the success or failure
 * object depending on whether that uid is now among the owned servants, and runs the "Forest"
 * clip. On failure the coroutine hides the player once the clip stops. On success an animation
 * event calls ShowReward, which creates the card-get player once and hides this player when that
 * card view closes.
 */
using UnityEngine;
using System.Collections;

public class FondForestResultPlayer : MonoBehaviour {
    /// <summary>
    /// Recomputed on every read, so each check sees the owned-servant table as it is at that
    /// moment, not as it was when Play was called.
    /// </summary>
    private bool _isReward => LSHandler.Inst.servants.ContainsKey(_uidServant);
    private const string FondForestResultAnimationClipName = "Forest";
    [SerializeField] private Animation _forestAnimation;

    [SerializeField] private GameObject _successObject;
    [SerializeField] private GameObject _failedObject;


    private ServantCardGetPlayer _servantCardGetPlayer;
    private long _uidServant;

    private System.Action _flashDelegate;
    private System.Action<bool> _hideDelgate;

    private void MakeServantCardGetPlayer() {
        if (_servantCardGetPlayer != null)
            return;

        // Created under this object's parent only once and reused on later rewards; its hide
        // callback also closes this result player.
        _servantCardGetPlayer = ServantCardGetPlayer.Make(transform.parent);
        _servantCardGetPlayer.transform.localPosition = new Vector3(0f, 0f, _servantCardGetPlayer.transform.localPosition.z);
        _servantCardGetPlayer.SetHideDelegate(ServantCardGetHideDelegate);
        _servantCardGetPlayer.gameObject.SetActive(false);
    }
    public void SetFlashDelegate(System.Action flashDelegate) {
        _flashDelegate = flashDelegate;
    }

    public void SetHideDelegate(System.Action<bool> hideDelegate) {
        _hideDelgate = hideDelegate;
    }
    public void Play(long uidServant) {
        Init();

        _uidServant = uidServant;
        StartCoroutine(PlayAnimation());
    }

    private void Hide() {
        // The hide delegate receives whether the servant was obtained.
        _hideDelgate?.Invoke(_isReward); 
        gameObject.SetActive(false);
    }
    private void Init() {
        _successObject.SetActive(false);
        _failedObject.SetActive(false);

        gameObject.SetActive(true);
    }

    private IEnumerator PlayAnimation() {
        // Waits one frame before the reward state is read.
        yield return 0;

        if (_isReward)
            _successObject.SetActive(true);
        else
            _failedObject.SetActive(true);

        _forestAnimation.Play(FondForestResultAnimationClipName);       

        // Polls every frame until the clip stops playing.
        while (_forestAnimation.isPlaying)
            yield return 0;

        // Only failure ends here; on success, hiding waits for the card-get player to close.
        if (!_isReward) {
            Hide();
            Mate.Inst.LoadMate(11);
        }
    }
    // 서번트 카드 얻기 종료시 끝타임시 
    private void ServantCardGetHideDelegate() {
        Hide();
    }

    #region EVENT
    private void FireEvent(SSAnimationEventer.EventType eventType) {

        // Only the reward event is handled; other event types do nothing.
        switch (eventType) {
            case SSAnimationEventer.EventType.FondForest_Show_Reward:
                ShowReward();
                break;
              
        }

    }

    // 보상 나와도 되는 타임 
    private void ShowReward() {
        _flashDelegate?.Invoke();
        if (_isReward) {
            MakeServantCardGetPlayer();
            _servantCardGetPlayer.Play(_uidServant);
        }
    }
    #endregion
}
