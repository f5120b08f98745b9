/*
 * Runs a timing minigame in which a bar moves back and forth in local x between _minGameArea and
 * _maxGameArea. Play resets the state and rolls the gauges, and Update then moves the bar each
 * frame while _isGaming is set. Hit checks whether the bar is inside a gauge. A hit adds levels
 * (which raise the speed from the data table), re-rolls the gauge that was hit and plays combo
 * effects. A miss stops the game and writes the reached level to Mate. Show and Hide fade the view
 * and hide every gauge, so the next Play rolls all of them again.
 */
using UnityEngine;

public class FondForestGame : MonoBehaviour
{
    [SerializeField] private UIView _thisView;
    [SerializeField] private UISlicedImageView _barImageView;
    [SerializeField] private UISlicedImageView[] _gaugeImageViews;
    [SerializeField] private UISlicedImageView _bonusGaugeImageView;

    [SerializeField] private UIImageLabel _comboImageLabel;
    [SerializeField] private UIImageLabel _bonusComboImageLabel;
    [SerializeField] private STParticleController _hitSuccessCombo1Particle;
    [SerializeField] private STParticleController _hitSuccessCombo2Particle;
    [SerializeField] private STParticleController _hitFailedParticle;

    [SerializeField] private GameObject _leftBonusObject;
    [SerializeField] private GameObject _rightBonusObject;

    /// <summary>
    /// Bounds of the bar's travel and of gauge placement, in the local x of the bar and gauges.
    /// </summary>
    [SerializeField] private float _minGameArea = 0;
    [SerializeField] private float _maxGameArea = 0;
    [SerializeField] private float _gaugeSize;
    /// <summary>
    /// Base speed in local units per second, multiplied by the per-level _speedRate from the data
    /// table.
    /// </summary>
    [SerializeField] private float _speed;

    private Transform _barTransform;
    private Transform _comboImageLabelTransform;
    private Transform _bonusComboTransform;
    private Transform _hitSuccessCombo1Transform;
    private Transform _hitSuccessCombo2Transform;
    private Transform _hitFailedTransform;

    private bool _isGaming = false;
    private int _currentLevel;
    /// <summary>
    /// +1 moves the bar toward _maxGameArea and -1 toward _minGameArea; it flips at each edge.
    /// </summary>
    private int _direction;
    private float _speedRate;
    /// <summary>
    /// When set, combo and bonus numbers are shown multiplied by _dubleHit; the levels actually
    /// added are not changed.
    /// </summary>
    private bool _isGoldLetter = false;

    [SerializeField]private UIButton _changebutton;

    private int _dubleHit = 2;

    public bool isGaming
    {
        get
        {
            return _isGaming;
        }
    }

    public int currentLevel
    {
        get
        {
            return _currentLevel;
        }
    }

    public Vector3 currentBarWorldPosition
    {
        get
        {
            return _barTransform.position;
        }
    }

    /// <summary>
    /// The bar's local x; the setter keeps y and z so only horizontal motion changes.
    /// </summary>
    private float _currentBarPosition
    {
        set
        {
            _barTransform.localPosition = new Vector3(value, _barTransform.localPosition.y, _barTransform.localPosition.z);
        }
        get
        {
            return _barTransform.localPosition.x;
        }
    }

    public bool isGoldLetter
    {
        get { return _isGoldLetter; }
        set { _isGoldLetter = value; }
    }
    public int dubleHit
    {
        get { return _dubleHit; }
    }
    #region Unity Functions

    void Awake()
    {
        _barTransform = _barImageView.transform;
        _comboImageLabelTransform = _comboImageLabel.transform;
        _bonusComboTransform = _bonusComboImageLabel.transform;
        _hitSuccessCombo1Transform = _hitSuccessCombo1Particle.transform;
        _hitSuccessCombo2Transform = _hitSuccessCombo2Particle.transform;
        _hitFailedTransform = _hitFailedParticle.transform;

        _comboImageLabel.Preload();
        _bonusComboImageLabel.Preload();
    }

    void Start()
    {
        // The view starts fully transparent so Show can fade it in to alpha 1.
        _thisView.alpha = 0;
    }

	void Update()
    {
        if (_isGaming == false)
        {
            return;
        }

        UpdateGame(Time.deltaTime);
	}

    #endregion

    #region Animation

    public void Show(System.Action endOfAnimation = null)
    {
        // Deactivating every gauge here makes ShuffleGauge treat all of them as free and roll new
        // ones on the next Play.
        for (int i = 0; i < _gaugeImageViews.Length; i++)
        {
            _gaugeImageViews[i].gameObject.SetActive(false);
        }

        _thisView.ChangeAlphaAnimation(0.5f, 1f, UIView.AnimationCurveOption.EaseOut, delegate
        {
            if (endOfAnimation != null)
            {
                endOfAnimation();
            }
        });

        _leftBonusObject.SetActive(false);
        _rightBonusObject.SetActive(false);
        _bonusGaugeImageView.gameObject.SetActive(false);
    }

    public void Hide(System.Action endOfAnimation = null)
    {
        for (int i = 0; i < _gaugeImageViews.Length; i++)
        {
            _gaugeImageViews[i].gameObject.SetActive(false);
        }

        _thisView.ChangeAlphaAnimation(0.2f, 0f, UIView.AnimationCurveOption.EaseOut, delegate
        {
            if (endOfAnimation != null)
            {
                endOfAnimation();
            }
        });

        _leftBonusObject.SetActive(false);
        _rightBonusObject.SetActive(false);
        _bonusGaugeImageView.gameObject.SetActive(false);
    }

    #endregion

    #region Game

    public void Play()
    {
        if (_isGaming)
        {
            return;
        }

        InitGame();
    }

    public void Stop()
    {
        // Re-enables the change button that InitGame disabled and stores the level reached in
        // Mate.
        _isGaming = false;
        if (_changebutton != null)
        {
            _changebutton.isDisabled = false;
        }
        Mate.Inst._mateFondForestCount = _currentLevel;
        StopComboAnimation();
    }

    /// <summary>
    /// Returns true on a hit. The level gain is 1, plus FondForestHitBonusPoint if the bar is
    /// inside the bonus gauge's span, plus 1 if either side bonus object is active. With a bonus
    /// point of 2, the bar in the bonus span and a side bonus on, addLevel is 4, so at level 5 the
    /// combos are [6,7,8,9].
    /// </summary>
    public bool Hit()
    {
        var isHit = IsHit();
        if (isHit)
        {
            SoundManager.Inst.PlayEffect(SoundEffect.FOND_FOREST_BAR_SUCCESS);

            int addLevel = 1;

            var bonusStart = _bonusGaugeImageView.transform.localPosition.x - _bonusGaugeImageView.width * 0.5f;
            var bonusEnd = _bonusGaugeImageView.transform.localPosition.x + _bonusGaugeImageView.width * 0.5f;
            if (bonusStart < _currentBarPosition && _currentBarPosition < bonusEnd)
            {
                addLevel += GameSetting.Inst. FondForestHitBonusPoint;
            }

            if (_leftBonusObject.activeSelf || _rightBonusObject.activeSelf)
            {
                addLevel += 1;
            }

            // The combo numbers are built from the level before LevelUp changes it.
            var comboCount = new int[addLevel];
            for (int i = 0; i < comboCount.Length; i++)
            {
                comboCount[i] = _currentLevel + i + 1;
            }

            LevelUp(addLevel);
            PlayComboAnimation(comboCount);
            // isHit is the gauge that was hit; ShuffleGauge hides it and rolls only that one
            // again, and the other gauges stay where they are.
            ShuffleGauge(isHit);

            PlayHitEffect(addLevel);
            PlayBonusComboAnimation(addLevel);
        }
        else
        {
            SoundManager.Inst.PlayEffect(SoundEffect.FOND_FOREST_BAR_FAIL);
            // 0 selects the failure particle in PlayHitEffect.
            PlayHitEffect(0);
            Stop();
        }
        return isHit;
    }

    #endregion

    #region Private 

    /// <summary>
    /// Resets the level to 0 and the direction to rightward, and disables the change button until
    /// Stop. The bar's position is not reset, so it starts from wherever it stopped last time.
    /// </summary>
    private void InitGame()
    {
        _isGaming = true;
        _currentLevel = 0;
        _direction = 1;
        Mate.Inst._mateFondForestCount = 0;
        _speedRate = DatatableManager.GetFondForestGameSpeed(_currentLevel);
        if(_changebutton != null)
        {
            _changebutton.isDisabled = true;
        }
        ShuffleGauge(null);
    }

    private void UpdateGame(float dt)
    {
        // The step scales with frame time, so the speed does not depend on frame rate.
        var delta = _direction * dt * _speedRate * _speed;
        if (_currentBarPosition + delta > _maxGameArea)
        {
            // Overshoot is reflected back inside the area. With max 100, a position of 98 and a
            // delta of 5, the bar would reach 103, so it is placed at 97 and reverses; leaving the
            // right edge also hides the right bonus object.
            _currentBarPosition = _maxGameArea - ((_currentBarPosition + delta) - _maxGameArea);
            _direction *= -1;

            _rightBonusObject.SetActive(false);
        }
        else if (_minGameArea > _currentBarPosition + delta)
        {
            // Mirror of the right edge: with min -100, a position of -98 and a delta of -5, the
            // bar lands at -97, turns right and hides the left bonus object.
            _currentBarPosition = _minGameArea + (_minGameArea - (_currentBarPosition + delta));
            _direction *= -1;

            _leftBonusObject.SetActive(false);
        }
        else
        {
            _currentBarPosition += delta;
        }
    }

    private void LevelUp(int level)
    {
        _currentLevel += level;
        // The speed is looked up again for the new level, so the bar speeds up only after a hit.
        _speedRate = DatatableManager.GetFondForestGameSpeed(_currentLevel);
    }

    private void ShuffleGauge(UISlicedImageView hitGaugeImageView)
    {
        if (hitGaugeImageView != null)
        {
            hitGaugeImageView.gameObject.SetActive(false);
        }

        // Only inactive gauges are rolled again; active ones keep their size and position.
        for (int i = 0; i < _gaugeImageViews.Length; i++)
        {
            if (_gaugeImageViews[i].gameObject.activeSelf)
            {
                continue;
            }

            _gaugeImageViews[i].gameObject.SetActive(true);

            // The width is a random fraction of _gaugeSize between the table's min and max for the
            // level. With _gaugeSize 40, min 0.5 and max 1, the width falls between 20 and 40. The
            // centre is kept far enough in that the whole gauge stays inside the area: width 30 in
            // -100..100 gives a centre in -85..85.
            var gaugeSize = Random.Range(_gaugeSize * DatatableManager.GetFondForestGameMinGauge(_currentLevel), _gaugeSize * DatatableManager.GetFondForestGameMaxGauge(_currentLevel));
            var halfGaugeSize = gaugeSize * 0.5f;
            var randomPosition = Random.Range(_minGameArea + halfGaugeSize, _maxGameArea - halfGaugeSize);
            _gaugeImageViews[i].width = gaugeSize;
            _gaugeImageViews[i].transform.localPosition = new Vector3(randomPosition, _gaugeImageViews[i].transform.localPosition.y, _gaugeImageViews[i].transform.localPosition.z);

            // The bonus gauge follows each gauge rolled in this pass, so it ends on the last one.
            // It is shown only when the ratio is nonzero, has width _gaugeSize*ratio, and sits at
            // z-1 so it is drawn in front.
            _bonusGaugeImageView.gameObject.SetActive(GameSetting.Inst.FondforestHitBonusRatio != 0);
            _bonusGaugeImageView.transform.localPosition = _gaugeImageViews[i].transform.localPosition + new Vector3(0, 0, -1f);
            _bonusGaugeImageView.width = _gaugeSize * GameSetting.Inst.FondforestHitBonusRatio;
        }
    }

    /// <summary>
    /// Returns the first gauge in array order whose span strictly contains the bar, so a bar
    /// exactly on an edge misses; returns null on a miss.
    /// </summary>
    private UISlicedImageView IsHit()
    {
        float start;
        float end;
        for (int i = 0; i < _gaugeImageViews.Length; i++)
        {
            start = _gaugeImageViews[i].transform.localPosition.x - _gaugeImageViews[i].width * 0.5f;
            end = _gaugeImageViews[i].transform.localPosition.x + _gaugeImageViews[i].width * 0.5f;
            if (start < _currentBarPosition && _currentBarPosition < end)
            {
                return _gaugeImageViews[i];
            }
        }
        return null;
    }

    #endregion
    /// <summary>
    /// combo 0 plays the failure particle, 1 the single-hit particle, and any higher value the
    /// multi-hit particle, each at the bar's position.
    /// </summary>
    private void PlayHitEffect(int combo)
    {
        if (combo > 1)
        {
            _hitSuccessCombo2Transform.localPosition = _barTransform.localPosition;
            _hitSuccessCombo2Particle.Play();
        }
        else if (combo == 1)
        {
            _hitSuccessCombo1Transform.localPosition = _barTransform.localPosition;
            _hitSuccessCombo1Particle.Play();
        }
        else
        {
            _hitFailedTransform.localPosition = _barTransform.localPosition;
            _hitFailedParticle.Play();
        }
    }

    /// <summary>
    /// Shows each count in turn: next calls this method again with the rest of the array after the
    /// current pop finishes. Counts below 3 are skipped at once: [2,3,4] skips 2, shows 3, then 4.
    /// </summary>
    private void PlayComboAnimation(params int[] count)
    {
        if (count == null || count.Length <= 0)
        {
            return;
        }

        var next = new UIViewAnimationInfo.AnimationCompleteDelegateMethod(() =>
        {
            if (count.Length > 1)
            {
                var nextCount = new int[count.Length - 1];
                for (int i = 0;i< nextCount.Length; i++)
                {
                    nextCount[i] = count[i + 1];
                }
                PlayComboAnimation(nextCount);
            }
        });

        if (count[0] < 3)
        {
            next();
            return;
        }

        if (_isGoldLetter)
        {
            // The array slot is overwritten in place, so the label shows count*_dubleHit, for
            // example 5 becomes 10.
            count[0] = count[0] * _dubleHit;
        }

        _comboImageLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat("{0}c", count[0]);
        _comboImageLabel.StopAllAnimation();
        // A label that is already visible only pops its scale 1 → 1.2 → 1; a hidden label is
        // switched on, fades in from alpha 0 and grows from scale 0.
        if (_comboImageLabel.gameObject.activeSelf)
        {
            _comboImageLabel.alpha = 1f;
            _comboImageLabelTransform.localScale = new Vector3(1f, 1f, 1f);
            _comboImageLabel.ChangeScaleAnimation(0.1f, 1.2f, 1.2f, UIView.AnimationCurveOption.EaseOut, delegate
            {
                _comboImageLabel.ChangeScaleAnimation(0.1f, 1f, 1f, UIView.AnimationCurveOption.EaseOut, next);
            });
        }
        else
        {
            _comboImageLabel.gameObject.SetActive(true);

            _comboImageLabel.alpha = 0f;
            _comboImageLabelTransform.localScale = new Vector3(0f, 0f, 1f);
            _comboImageLabel.ChangeAlphaAnimation(0.2f, 1f, UIView.AnimationCurveOption.EaseOut, delegate { });
            _comboImageLabel.ChangeScaleAnimation(0.1f, 1.2f, 1.2f, UIView.AnimationCurveOption.EaseOut, delegate
            {
                _comboImageLabel.ChangeScaleAnimation(0.1f, 1f, 1f, UIView.AnimationCurveOption.EaseOut, next);
            });
        }
    }

    private void PlayBonusComboAnimation(int bonusCount)
    {
        _bonusComboImageLabel.StopAllAnimation();
        _bonusComboImageLabel.alpha = 1f;
        // The bonus number appears 8 units above the bar, drawn in front, then rises 20 units and
        // fades out over 0.5 s.
        _bonusComboTransform.localPosition = _barTransform.localPosition + new Vector3(0, 8f, -1f);
        if (_isGoldLetter)
            _bonusComboImageLabel.text = ((bonusCount*_dubleHit)).ToString();
        else 
            _bonusComboImageLabel.text = bonusCount.ToString();
        _bonusComboImageLabel.ChangeAlphaAnimation(0.5f, 0f, UIView.AnimationCurveOption.EaseOut, delegate { });
        _bonusComboImageLabel.ChangePositionAnimation(0.5f, _bonusComboTransform.localPosition.x, _bonusComboTransform.localPosition.y + 20f, UIView.AnimationCurveOption.EaseIn);
    }

    private void StopComboAnimation()
    {
        _comboImageLabel.StopAllAnimation();
        // Hiding the label means the next combo of 3 or more fades in from zero again.
        _comboImageLabel.gameObject.SetActive(false);
    }

    #region GaugeAreaData

    /// <summary>
    /// start is a given value, and end is the left edge of the gauge (centre minus half its width);
    /// size is the distance between them. For example, start -100 and a gauge at x 0 with width 40
    /// give end -20 and size 80.
    /// </summary>
    private struct GaugeAreaData
    {
        public float start;
        public float end;

        public GaugeAreaData(float _start, UISlicedImageView gaugeImageView)
        {
            start = _start;
            end = gaugeImageView.transform.localPosition.x - gaugeImageView.width * 0.5f;
        }

        public float size
        {
            get
            {
                return end - start;
            }
        }
    }

    #endregion
}
