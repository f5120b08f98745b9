/*
 * Plays the reward title animation: Make instantiates the prefab under a parent while keeping the
 * prefab's local position, and Play activates the object and runs a coroutine that waits one
 * frame, starts the clip and yields each frame until it stops. HideTitle only hides the title
 * effect object.
 */
using System.Collections;
using UnityEngine;

public class RewardPlayer : MonoBehaviour
{
    [SerializeField]
    private Animation _rewardAnimation;
    private const string RewardAnimationClipName = "Reward01";

    [SerializeField]
    private GameObject _titleEffectObject;

    public static RewardPlayer Make(Transform parent)
    {
        RewardPlayer rewardPlayer = Instantiate(Resources.Load<RewardPlayer>("prefab/animation/RewardPlayer"));
        var p = rewardPlayer.transform.localPosition;
        rewardPlayer.transform.parent = parent;
        rewardPlayer.transform.localPosition = p;
        return rewardPlayer;
    }

    public void Play()
    {
        Init();
        StartCoroutine(PlayAnimation());
    }

    public void HideTitle()
    {
        this._titleEffectObject.SetActive(false);
    }

    private void Init()
    {
        gameObject.SetActive(true);
    }

    private IEnumerator PlayAnimation()
    {
        yield return 0;
        _rewardAnimation.Play(RewardAnimationClipName);

        while (_rewardAnimation.isPlaying)
        {
            yield return 0;
        }
    }
}
