/*
 * Drives a battle HP display made of a main gauge, a secondary effect gauge and two number labels.
 * SetMaxHP must run first: it sets both gauge ranges, fills the main gauge and writes both labels.
 * SetHP then either snaps the main gauge and label to the new value or animates the change over
 * 0.3 seconds through the effect gauge.
 */
using UnityEngine;
using STExtensions;

/// <summary>
/// HP 게이지 바 .
/// </summary>
public class BattleHPBar : MonoBehaviour {
	[SerializeField]
	private Gauge		_hpGaugeBar;
	[SerializeField]
	private Gauge		_hpEffectGaugeBar;
	[SerializeField]
	private UIImageLabel		_currentHPImageLabel;
	[SerializeField]
	private UIImageLabel		_maxHPImageLabel;

	private int 		_maxHP;
	private int			_currentHP;

	/// <summary>
	/// HP 초기화.
	/// </summary>
	/// <param name="hp">Hp.</param>
	public void SetMaxHP(int hp)
	{
		_currentHP = _maxHP = hp;
		_hpGaugeBar.maxValue = _maxHP;
		_hpGaugeBar.currentValue = _currentHP;
		_hpEffectGaugeBar.maxValue = _maxHP;

		_maxHPImageLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat (" / {0}", _maxHP);
		_currentHPImageLabel.text = _maxHP.ToString ();
	}

	/// <summary>
	/// HP 변경시 호출 함수.
	/// </summary>
	/// <param name="hp">Hp.</param>
	/// <param name="isAnimation">If set to <c>true</c> is animation.</param>
	public void SetHP (int hp, bool isAnimation)
	{
		// Negative HP is clamped to zero so the gauges and label never go below empty.
		if( hp < 0 ) hp = 0;

		_currentHP = hp;
		if( !isAnimation )
		{
			_hpGaugeBar.currentValue = _currentHP;
			_currentHPImageLabel.text = _currentHP.ToString();
		}
		else
		{
			_hpEffectGaugeBar.transform.SetLocalPositionX( _hpGaugeBar.transform.localPosition.x + _hpGaugeBar.GetGaugeWidth(_currentHP) );
			// Scale X is 1 when HP drops and -1 when it rises, mirroring the strip about the new
			// HP edge; e.g. 80 to 50 gives a 30-wide strip with scale 1.
			_hpEffectGaugeBar.transform.SetLocalScaleX( ( _hpGaugeBar.currentValue > _currentHP ) ? 1 : -1 );

			_hpEffectGaugeBar.currentValue = Mathf.Abs(_hpGaugeBar.currentValue - _currentHP);
			_hpEffectGaugeBar.ChangeCurrentValueAnimation(0.3f, 0, false);

			if( _hpGaugeBar.currentValue > _currentHP )
			{
				_hpGaugeBar.currentValue = _currentHP;
			}
			else
			{
				_hpGaugeBar.ChangeCurrentValueAnimation(0.3f, _currentHP, false);
			}

			// Counts from the number the label currently shows, so its text must parse as an
			// integer.
			_currentHPImageLabel.ChangeNumberAnimation(0.3f, int.Parse(_currentHPImageLabel.text), _currentHP);
		}
	}
}
