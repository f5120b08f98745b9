/*
 * Drives the altar's energy display (a dial gauge, a percent label, three gem images, and tiered
 * idle and charge clips) from one energy value compared against GameSetting's AltarFull1,
 * AltarFull2 and AltarFull3 thresholds. Init shows a given energy at once. PlayCallBackAnimation
 * starts a coroutine that plays an optional great effect, then the callback effect, then animates
 * the gauge to the goal energy. Each animation step writes the interpolated energy back and
 * redraws the gauge, label and gems. When the animation ends, a tier change plays a charge clip
 * and switches the idle clip.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;

public class AltarPlayer : MonoBehaviour
{
    /// <summary>
    /// Energy tier, fixed by the highest AltarFull threshold reached; the tier before and after a
    /// gauge animation is compared to decide whether a charge clip plays.
    /// </summary>
    private enum AltarState
    {
        None,
        Percent100,
        Percent200,
        Percent300,
    }
    
    private const string IdleNormalAnimationClipName = "Normal_Idle";
    private const string Idle100PerAnimationClipName = "100per_Idle";
    private const string Idle200PerAnimationClipName = "200per_Idle";
    private const string Idle300PerAnimationClipName = "300per_Idle";

	private const string Charge100PerAnimationClipName = "Start_100per";
	private const string Charge200PerAnimationClipName = "Start_200per";
	private const string Charge300PerAnimationClipName = "Start_300per";
    
    private const float GaugeAnimationSpeedTick = 1.5f; // X게이지 1칸 1초 속도 기준 배수 
    
    [SerializeField]
    private Animation _idleAnimation;

    [SerializeField]
    private Animation _chargeAnimation;

    [SerializeField]
    private GameObject _effectGuide;

    [SerializeField]
    private List<GameObject> _idleAnimationObjects = new List<GameObject>();
    
    [SerializeField]
    private UIImageView _gaugeCutoffImageView;
    
    [SerializeField]
    private UIImageView _gaugeLineImageView;
    
    [SerializeField]
    private UILabel _percentLabel;

    [SerializeField]
    private List<UIImageView> _percentJamObjects = new List<UIImageView>();
    
    // Animation
    private AltarState _state;
    /// <summary>
    /// Effect instances are created on first use and then reused, so repeated charges do not spawn
    /// new copies.
    /// </summary>
    private STParticleController _callBackEffect;
    private STParticleController _greatEffect;
    private Material _cutoffMaterial;
    /// <summary>
    /// Energy currently on screen; during a gauge animation it follows the animated value rather
    /// than the user's stored energy.
    /// </summary>
    private int _currentAltarEnergy;
    private bool _isPlaying;

    /// <summary>
    /// Set true when the callback coroutine starts and false only in the gauge animation's
    /// completion delegate, so callers can block input for the whole sequence.
    /// </summary>
    public bool isPlaying
    {
        get
        {
            return _isPlaying;
        }
    }

    private void Awake()
    {
        _cutoffMaterial = _gaugeCutoffImageView.easyMaterial;
    }
    
    /// <summary>
    /// Shows the energy with no animation and resets the stored tier, so a later gauge animation
    /// compares against this tier.
    /// </summary>
    public void Init(int altarEnergy)
    {
        _currentAltarEnergy = altarEnergy;
        _state = GetCurrentState();
        
        PlayIdleAnimation();
    }

    public void PlayCallBackAnimation(int goalAltarEnergy, bool isGreat, System.Action endDelegate)
    {
        StartCoroutine(CoPlayCallBackAnimation(goalAltarEnergy, isGreat, endDelegate));
    }

    /// <summary>
    /// Returns the first tier whose threshold the energy is still below, so with thresholds 100,
    /// 200 and 300 an energy of 150 gives Percent100 and 300 or more gives Percent300; the checks
    /// assume the thresholds ascend.
    /// </summary>
    private AltarState GetCurrentState()
    {
        if (_currentAltarEnergy < GameSetting.Inst.AltarFull1)
        {
            return AltarState.None;
        }

        if (_currentAltarEnergy < GameSetting.Inst.AltarFull2)
        {
            return AltarState.Percent100;
        }

        if (_currentAltarEnergy < GameSetting.Inst.AltarFull3)
        {
            return AltarState.Percent200;
        }
        
        return AltarState.Percent300;
    }
    
    /// <summary>
    /// Hides every object in _idleAnimationObjects, picks the idle clip with the same threshold
    /// tests as GetCurrentState, and redraws the gauge, label and gems.
    /// </summary>
    private void PlayIdleAnimation()
    {
        for (int i = 0; i < _idleAnimationObjects.Count; i++)
        {
            _idleAnimationObjects[i].SetActive(false);
        }

        if (_currentAltarEnergy < GameSetting.Inst.AltarFull1)
        {
            _idleAnimation.Play(IdleNormalAnimationClipName);
        }
        else if (_currentAltarEnergy < GameSetting.Inst.AltarFull2)
        {
            _idleAnimation.Play(Idle100PerAnimationClipName);
        }
        else if (_currentAltarEnergy < GameSetting.Inst.AltarFull3)
        {
            _idleAnimation.Play(Idle200PerAnimationClipName);
        }
        else
        {
            _idleAnimation.Play(Idle300PerAnimationClipName);
        }

        ApplyGauge();
        ApplyPercentLabel();
        ApplyJemObject();
    }

    private void ApplyGauge()
    {
        // Fill fraction relative to the top threshold: 150 energy against an AltarFull3 of 300
        // gives 0.5, which sets _Cutoff to 0.5 and turns the marker line to -180 degrees.
        float gaugeValue = (float)_currentAltarEnergy / GameSetting.Inst.AltarFull3;
        _cutoffMaterial.SetFloat("_Cutoff", gaugeValue);

        if (gaugeValue < 0.02f)
        {
            // 수치가 2% 이하이면 포인트 표시 안함
            _gaugeLineImageView.gameObject.SetActive(false);
        }
        else
        {
            _gaugeLineImageView.gameObject.SetActive(true);
            _gaugeLineImageView.transform.localEulerAngles = new Vector3(0, 0, -gaugeValue * 360f);
        }
    }

    private void ApplyPercentLabel()
    {
        // Shown with at most one decimal, so 62.5 renders as "62.5%" and 150.0 as "150%".
        float altarEnergyPercent = LSUIHandler.Inst.GetAltarEnergyPercent(_currentAltarEnergy);
        _percentLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat("{0:0.#}%", altarEnergyPercent);
    }

    private void ApplyJemObject()
    {
        // Each gem turns white once its threshold is reached and stays black below it; the list
        // needs at least three entries.
        _percentJamObjects[0].backgroundColor = _currentAltarEnergy >= GameSetting.Inst.AltarFull1 ? Color.white : Color.black;
        _percentJamObjects[1].backgroundColor = _currentAltarEnergy >= GameSetting.Inst.AltarFull2 ? Color.white : Color.black;
        _percentJamObjects[2].backgroundColor = _currentAltarEnergy >= GameSetting.Inst.AltarFull3 ? Color.white : Color.black;
    }

    /// <summary>
    /// Loads the prefab once. Restoring its local position after reparenting under _effectGuide
    /// keeps the prefab's offset relative to that guide. The effect stays inactive until played.
    /// </summary>
    private void MakeCallBackEffect()
    {
        if (_callBackEffect != null)
        {
            return;
        }

        _callBackEffect = Instantiate(Resources.Load<STParticleController>("prefab/animation/Altar_CallBack01"));
        Vector3 origianlPosition = _callBackEffect.transform.localPosition;
        _callBackEffect.transform.parent = _effectGuide.transform;
        _callBackEffect.transform.localPosition = origianlPosition;
        _callBackEffect.gameObject.SetActive(false);
    }
    
    private void MakeGreatEffect()
    {
        if (_greatEffect != null)
        {
            return;
        }

        _greatEffect = Instantiate(Resources.Load<STParticleController>("prefab/animation/Altar_CallGreat01"));
        Vector3 origianlPosition = _greatEffect.transform.localPosition;
        _greatEffect.transform.parent = _effectGuide.transform;
        _greatEffect.transform.localPosition = origianlPosition;
        _greatEffect.gameObject.SetActive(false);
    }

    /// <summary>
    /// Stages run strictly in order: great effect (only when isGreat), callback effect, then gauge
    /// animation. Each effect's isPlaying is polled once per frame, so the next stage starts only
    /// after the previous one ends.
    /// </summary>
    private IEnumerator CoPlayCallBackAnimation(int goalAltarEnergy, bool isGreat, System.Action endDelegate)
    {
        _isPlaying = true;
        if (isGreat)
        {
            MakeGreatEffect();
            yield return 0;

            SoundManager.Inst.PlayEffect(SoundEffect.N_ALTAR_GREAT);
            _greatEffect.Play();

            while (_greatEffect.isPlaying)
            {
                yield return 0;
            }
        }

        MakeCallBackEffect();
        yield return 0;
        _callBackEffect.Play(null, delegate
        {
            SoundManager.Inst.PlayEffect(SoundEffect.N_ALTAR_CHARGE);
        });
        
        while (_callBackEffect.isPlaying)
        {
            yield return 0;
        }
        
        // The completion delegate clears _isPlaying and calls endDelegate before
        // CompleteGaugeAnimation compares tiers, so the caller's callback runs before any charge
        // clip starts.
        PlayGaugeAnimation(goalAltarEnergy, delegate
        {
            _isPlaying = false;
            if (endDelegate != null)
            {
                endDelegate();
            }
            CompleteGaugeAnimation();
        });
    }

    /// <summary>
    /// Called only after a tier change, using the energy the animation ended on. Below AltarFull2
    /// it plays the 100 percent clip and sound, below AltarFull3 the 200 percent pair, and
    /// otherwise the 300 percent pair.
    /// </summary>
    private void PlayChangeAnimation()
    {
        if (_currentAltarEnergy < GameSetting.Inst.AltarFull2)
        {
            _chargeAnimation.Play(Charge100PerAnimationClipName);
            SoundManager.Inst.PlayEffect(SoundEffect.N_ALTAR_CHARGE_100);
        }
        else if (_currentAltarEnergy < GameSetting.Inst.AltarFull3)
        {
            _chargeAnimation.Play(Charge200PerAnimationClipName);
            SoundManager.Inst.PlayEffect(SoundEffect.N_ALTAR_CHARGE_200);
        }
        else
        {
            _chargeAnimation.Play(Charge300PerAnimationClipName);
            SoundManager.Inst.PlayEffect(SoundEffect.N_ALTAR_CHARGE_300);
        }
    }
    
    /// <summary>
    /// The first argument is the crossed fraction of the full gauge times GaugeAnimationSpeedTick:
    /// rising from 100 to 250 with an AltarFull3 of 300 gives 150 / 300 × 1.5 = 0.75.
    /// ApplyGaugeAnimation runs on each step.
    /// </summary>
    private void PlayGaugeAnimation(int goalAltarEnergy, UIViewAnimationInfo.AnimationCompleteDelegateMethod endDelegate)
    {
        int diff = goalAltarEnergy - _currentAltarEnergy;
        float gaugeValue = (float)diff / GameSetting.Inst.AltarFull3;

        gaugeValue *= GaugeAnimationSpeedTick;
        
        _gaugeCutoffImageView.ChangeValueAnimation(gaugeValue, _currentAltarEnergy, goalAltarEnergy, UIView.AnimationCurveOption.Linear, endDelegate, ApplyGaugeAnimation);
    }

    /// <summary>
    /// Without a tier change, nothing more is needed, because the last animation step already drew
    /// the final gauge, label and gems.
    /// </summary>
    private void CompleteGaugeAnimation()
    {
        var beforeState = _state;
        _state = GetCurrentState();
        
        if (beforeState != _state)
        {
            PlayChangeAnimation();
            PlayIdleAnimation();
        }
    }
    
    private void ApplyGaugeAnimation(UIViewAnimationInfo animationInfo)
    {
        // Expects the float variant of the animation info and truncates its value, so 149.8
        // displays as 149.
        _currentAltarEnergy = (int)(animationInfo as UIViewAnimationInfo_Float).currentValue;
        
        ApplyGauge();
        ApplyPercentLabel();
        ApplyJemObject();
    }
}
