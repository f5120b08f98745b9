using UnityEngine;

/// <summary>
/// One servant's slot in the battle's experience screen: the servant, its level and the
/// experience it gained. PlayExpGaugeBarAnimation fills the gauge from the experience it had
/// before the battle to what it has now, level by level, and runs endOfAnimationDelegate at the
/// end. The servant record already holds the new experience, so the old one is that less the gain.
/// </summary>
public class BattleRewardServantExp : MonoBehaviour
{
	private const float GaugeFullDuration = 1f;

	public UIView thisView;

	[SerializeField]
	private ServantThumbnail servantThumbnail;
	[SerializeField]
	private UILabel levelLabel;
	[SerializeField]
	private UILabel gainExpLabel;
	[SerializeField]
	private Gauge expGauge;
	[SerializeField]
	private GameObject levelUpObject;

	public System.Action endOfAnimationDelegate;

	private LSHandler.Servant _servant;
	private int _currentLevel;
	private int _endLevel;
	private int _endExp;

	public bool isCorrectData
	{
		get { return _servant != null; }
	}

	public void SetData(LSHandler.Servant servant, int idServant, int gainExp)
	{
		// A servant without experience data (gainExp -1) shows, but its gauge does not move.
		_servant = (gainExp >= 0) ? servant : null;

		servantThumbnail.setData(idServant);
		levelUpObject.SetActive(false);

		if (servant == null)
			return;

		_endLevel = servant.iLV;
		_endExp = servant.iEXP;
		int startExp = Mathf.Max(0, _endExp - Mathf.Max(0, gainExp));
		_currentLevel = Mathf.Min(DatatableManager.GetServantLevelByExp(startExp), _endLevel);

		levelLabel.text = _currentLevel.ToString();
		gainExpLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat("+{0}", Mathf.Max(0, gainExp));
		SetGauge(startExp);
	}

	public void PlayExpGaugeBarAnimation()
	{
		PlayLevelAnimation();
	}

	private void PlayLevelAnimation()
	{
		if (_currentLevel >= _servant.maxLevel)
		{
			EndOfLevelAnimation();
			return;
		}

		float goal = (_currentLevel < _endLevel) ? expGauge.maxValue : ExpInLevel(_endExp, _currentLevel);
		if (expGauge.ChangeCurrentValueAnimation(GaugeFullDuration, goal, true, EndOfLevelAnimation) == 0)
		{
			// Nothing to fill: the gauge makes no animation and calls nothing back.
			EndOfLevelAnimation();
		}
	}

	private void EndOfLevelAnimation()
	{
		if (_currentLevel < _endLevel)
		{
			_currentLevel++;
			levelLabel.text = _currentLevel.ToString();
			levelUpObject.SetActive(true);
			SetGauge(DatatableManager.GetServantExpByLevel(_currentLevel));
			PlayLevelAnimation();
			return;
		}

		if (endOfAnimationDelegate != null)
			endOfAnimationDelegate();
	}

	/// <summary>
	/// Shows exp within the current level; at the highest level the gauge is full.
	/// </summary>
	private void SetGauge(int exp)
	{
		if (_currentLevel >= _servant.maxLevel)
			expGauge.SetValue(1f, 1f);
		else
			expGauge.SetValue(ExpInLevel(exp, _currentLevel), DatatableManager.GetServantRequiredExpByLevel(_currentLevel));
	}

	private int ExpInLevel(int exp, int level)
	{
		return Mathf.Max(0, exp - DatatableManager.GetServantExpByLevel(level));
	}
}
