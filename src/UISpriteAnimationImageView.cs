/*
 * Plays the frames of a UISpriteAnimation on this image view. Play sets the starting frame and
 * callback, OnUpdate adds scaled frame time and moves the index past every running-total end it
 * has passed, and the sprite is swapped only when the index changed. In None mode reaching the end
 * stops playback and calls the callback; in Loop mode the time wraps back by one full duration.
 * Pause keeps the elapsed time, while Stop and the end of a None run reset it to zero.
 */
using UnityEngine;

/// <summary>
/// 프레임 단위 애니메이션용 뷰.
/// </summary>
public class UISpriteAnimationImageView : UIImageView
{
    [SerializeField]
    private UISpriteAnimation _spriteAnimation;
    [SerializeField]
    private float _spriteAnimationSpeed = 1f;
    [SerializeField]
    private SpriteAnimationType _spriteAnimationType;
    [SerializeField]
    private bool _isAutoPlay;
    [SerializeField]
    private bool _isAutoInit = true;

    private bool _pause = true;
    private int _currentIndex;
    /// <summary>
    /// Elapsed play time scaled by _spriteAnimationSpeed; zero means playback starts fresh.
    /// </summary>
    private float _passSpriteAnimationTime;
    private AnimationCompleteDelegateMethod _animationCompleteDelegate;

    protected override bool _dontStopUpdate
    {
        get { return !base._dontStopUpdate; }
    }

    protected void Start()
    {
        if (_isAutoPlay)
            Play();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        if (_pause)
            return;

        _passSpriteAnimationTime += Time.deltaTime * _spriteAnimationSpeed;

        if (_spriteAnimation == null || !_spriteAnimation.isValid)
            return;

        var index = _currentIndex;

        // Can advance several frames in one update: with totals 0.1, 0.2, 0.3 and 0.25 elapsed at
        // frame 0, it stops at frame 2. It ends when the index reaches a larger total, when the
        // None end resets time to zero, or when Loop subtracts the duration.
        while (_passSpriteAnimationTime > _spriteAnimation.sumTimeList[_currentIndex])
        {
            SpriteAnimationUpdate();
        }

        if (index != _currentIndex)
            SetTk2dImage(_spriteAnimation.tk2dTextureNameList[_currentIndex], _spriteAnimation.tk2dSpriteCollectionData);
    }

    public override void RedrawObjectForKitMaker()
    {
        base.RedrawObjectForKitMaker();
        // Set after the base call so the flag ends true whatever the base code set.
        _isUseTk2dSpriteCollection = true;
    }

    /// <param name="frameIndex">설정한 프레임부터 재생.</param>
    public void Play(int frameIndex = 0, AnimationCompleteDelegateMethod animationCompleteDelegate = null)
    {
        if (_spriteAnimation == null || !_spriteAnimation.isValid)
            return;

        _pause = false;
        // Each call replaces the callback, so omitting it clears any earlier one.
        _animationCompleteDelegate = animationCompleteDelegate;

        // The requested frame is used only when no time has elapsed; after Pause, playing again
        // resumes from the current frame and frameIndex is ignored.
        if (_passSpriteAnimationTime == 0f)
            _currentIndex = frameIndex;

        SetTk2dImage(_spriteAnimation.tk2dTextureNameList[_currentIndex], _spriteAnimation.tk2dSpriteCollectionData);
    }

    /// <summary>
    /// 일시 정지.
    /// 다시 재생하면 현재 프레임부터 이어서 재생.
    /// </summary>
    public void Pause()
    {
        _pause = true;
    }

    /// <summary>
    /// 중지.
    /// 재생 시간을 처음으로 되돌린다.
    /// </summary>
    public void Stop()
    {
        SpriteAnimationEnd();
        _animationCompleteDelegate = null;
    }

    public void ChangeSpriteAnimiation(UISpriteAnimation spriteAnimation)
    {
        if (_spriteAnimation == spriteAnimation)
            return;

        _animationCompleteDelegate = null;
        // Pauses and resets the time before the new data is assigned; the shown image does not
        // change until the next Play.
        Stop();

        _spriteAnimation = spriteAnimation;
    }

    private void SpriteAnimationUpdate()
    {
        switch (_spriteAnimationType)
        {
            case SpriteAnimationType.None:
                SpriteAnimationUpdate_None();
                break;
            case SpriteAnimationType.Loop:
                SpriteAnimationUpdate_Loop();
                break;
        }
    }

    private void SpriteAnimationUpdate_None()
    {
        if (_currentIndex + 1 >= _spriteAnimation.count)
        {
            SpriteAnimationEnd();

            if (_animationCompleteDelegate != null)
                _animationCompleteDelegate();
        }
        else
        {
            _currentIndex++;
        }
    }

    private void SpriteAnimationUpdate_Loop()
    {
        if (_currentIndex + 1 >= _spriteAnimation.count)
        {
            _currentIndex = 0;
            // Keeps the overshoot: 0.35 elapsed with a 0.3 duration continues at frame 0 with 0.05
            // elapsed.
            _passSpriteAnimationTime -= _spriteAnimation.animationDuration;
        }
        else
        {
            _currentIndex++;
        }
    }

    private void SpriteAnimationEnd()
    {
        _pause = true;
        _passSpriteAnimationTime = 0f;

        // With _isAutoInit off the index stays on the last frame, so a finished None run keeps
        // showing that frame.
        if (_isAutoInit)
            _currentIndex = 0;
    }

    public enum SpriteAnimationType
    {
        None,
        Loop
    }

    public delegate void AnimationCompleteDelegateMethod();
}
