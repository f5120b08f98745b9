/*
 * Plays the enemy-appearance animation for one enemy id, on an instance that Make creates from a
 * prefab under a given parent. Play reactivates the object, clears the old portrait, starts
 * loading the new portrait asynchronously and shows the badge for the enemy's type. It then starts
 * a coroutine that plays a sound and the animation clip, waits for the clip to end and calls the
 * hide delegate. SetSpeed scales both the animation states and the child particle systems, and
 * isPlaying reports whether that coroutine is still waiting.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyAppearPlayer : MonoBehaviour
{
    private const string EnemyAppearAnimationClipName = "EnemyAppear01";

    [SerializeField]
    private Animation _enemyAppearAnimation;

    [SerializeField]
    private UIImageView _enemyImageView;

    [SerializeField]
    private GameObject _irregularObject;

    [SerializeField]
    private GameObject _bossObject;

    [SerializeField]
    private GameObject _exceptionalObject;

    [SerializeField]
    private GameObject _intruderObject;

    [SerializeField]
    private GameObject _raidBossObject;

    /// <summary>
    /// Filled on the first SetSpeed call and reused afterwards, so particle systems added later are
    /// not included.
    /// </summary>
    private List<ParticleSystem> _particles;

    public bool isPlaying { get { return _isPlaying; } }

    private string _idEnemy;
    private float _speed = 1.0f;

    private bool _isPlaying = false;

    private System.Action _hideDelegate;            // 非表示のデリゲート

    private Vector3 xScreenScale = new Vector3(1.0f, 1.0f, 1.0f);

    // 親のTransformを指定してインスタンス作成
    public static EnemyAppearPlayer Make(Transform parent)
    {
        // Setting parent keeps the world position, so the prefab's local position is saved first
        // and restored under the new parent.
        EnemyAppearPlayer o = Instantiate(Resources.Load<EnemyAppearPlayer>("prefab/animation/EnemyAppearPlayer"));
        Vector3 pos = o.transform.localPosition;
        o.transform.parent = parent;
        o.transform.localPosition = pos;

        return o;
    }

    // 非表示のデリゲートをセット
    public void SetHideDelegate(System.Action hideDelegate)
    {
        _hideDelegate = hideDelegate;
    }
    
    // 速度をセット
    public void SetSpeed(float speed)
    {
        _speed = speed;

        // Enumerating an Animation yields one state per clip, so every clip plays at this speed.
        foreach (AnimationState state in _enemyAppearAnimation)
        {
            state.speed = _speed;
        }

        if (_particles == null)
        {
            _particles = new List<ParticleSystem>();
            // Passing true includes inactive children, so hidden effects also get the speed.
            _particles.AddRange(GetComponentsInChildren<ParticleSystem>(true));
        }

        for (int i = 0; i < _particles.Count; i++)
        {
            _particles[i].playbackSpeed = _speed;
        }
    }

    // 指定サーバントの出現アニメーションを再生
    public void Play(string idEnemy)
    {
        // Must run first. It activates the GameObject, which StartCoroutine needs, and clears the
        // previous enemy's portrait while the new one loads.
        Init();
        _idEnemy = idEnemy;
        SetEnemyServantImage();
        SetEnemyTypeImage();
        StartCoroutine(PlayAnimation());
    }

    private void SetEnemyServantImage()
    {
        int idServant = DatatableManager.GetEnemyServantID(_idEnemy);

        // The load is asynchronous, so the texture appears whenever the callback runs, which may
        // be after the animation has started.
        ResourceManager.Inst.LoadTexture(DatatableManager.GetServantImageNameByID(idServant, ServantImageType.Battle),
        (Texture texture) =>
        {
            _enemyImageView.image = texture;
        });
    }

    private void SetEnemyTypeImage()
    {
        // All badges are hidden first so that at most one shows; types outside the switch show
        // none. The raid boss badge is optional on the prefab.
        _irregularObject.SetActive(false);
        _bossObject.SetActive(false);
        _exceptionalObject.SetActive(false);
        _intruderObject.SetActive(false);
        if (_raidBossObject != null)
        {
            _raidBossObject.SetActive(false);
        }

        switch ((EnemyType)DatatableManager.GetEnemyType(_idEnemy))
        {
            case EnemyType.Irregular:
                _irregularObject.SetActive(true);
                break;
            case EnemyType.Boss:
                _bossObject.SetActive(true);
                break;
            case EnemyType.Exceptional:
                _exceptionalObject.SetActive(true);
                break;
            case EnemyType.Intruder:
                _intruderObject.SetActive(true);
                break;
            case EnemyType.RaidBoss:
                if (_raidBossObject != null)
                {
                    _raidBossObject.SetActive(true);
                }
                break;
        }
    }

    // 非表示にする
    public void Hide()
    {
        this.gameObject.SetActive(false);
    }

    // 再生される直前の初期化
    private void Init()
    {
        _isPlaying = false;

        _enemyImageView.image = null;

        this.gameObject.SetActive(true);
    }

    // 出現アニメーションを再生 ※再生が終わるまで待機するコルーチン
    private System.Collections.IEnumerator PlayAnimation()
    {
        _isPlaying = true;

        PlaySoundEffect();

        _enemyAppearAnimation.Play(EnemyAppearAnimationClipName);

        // アニメーションが再生中は待機
        while (_enemyAppearAnimation.isPlaying)
        {
            // Waits one frame between checks until the clip stops.
            yield return 0;
        }

        _isPlaying = false;

        if (_hideDelegate != null)
        {
            _hideDelegate();
        }
    }

    private void PlaySoundEffect()
    {
        // Irregular plays the normal encounter sound, while Exceptional, Intruder and RaidBoss
        // play the boss sound. Boss and any other type play nothing, and RaidBoss stays silent
        // when its badge object is absent.
        switch ((EnemyType)DatatableManager.GetEnemyType(_idEnemy))
        {
            case EnemyType.Irregular:
                SoundManager.Inst.PlayEffect(SoundEffect.LESSON_ENCOUNT_NORMAL);
                break;
            case EnemyType.Exceptional:
                SoundManager.Inst.PlayEffect(SoundEffect.LESSON_ENCOUNT_BOSS);
                break;
            case EnemyType.Intruder:
                SoundManager.Inst.PlayEffect(SoundEffect.LESSON_ENCOUNT_BOSS);
                break;
            case EnemyType.RaidBoss:
                if (_raidBossObject != null)
                {
                    SoundManager.Inst.PlayEffect(SoundEffect.LESSON_ENCOUNT_BOSS);
                }
                break;
        }
    }
}
