/// <summary>
/// Shows debug battle timings. After BattleStart, each LateUpdate adds to ElapseTime and CombatTime
/// and recomputes RealTime. It then rewrites the text with these values plus the direction and
/// targeting values set through the properties. Awake deactivates the GameObject, so the text
/// appears only once something activates it.
/// </summary>
public class BattleElapseTimeText : MonoSingle<BattleElapseTimeText>
{
	private BattlePVPLogic.BattleDirectionType m_directionType;

	private BattlePVPLogic.TargetingTypes m_TargetingType;

	private int m_TargetingTypeSelectNumber = 1;

	private TMPro.TMP_Text m_Text;

	private float ElapseTime;

	private float CombatTime;

	private float RealTime;

	private bool m_BattleStarted;

	public BattlePVPLogic.BattleDirectionType DirectionType
	{
		get
		{
			return m_directionType;
		}
		set
		{
			m_directionType = value;
		}
	}

	public BattlePVPLogic.TargetingTypes TargetingType
	{
		get
		{
			return m_TargetingType;
		}
		set
		{
			m_TargetingType = value;
		}
	}

	public int TargetingTypeSelectNumber
	{
		get
		{
			return m_TargetingTypeSelectNumber;
		}
		set
		{
			m_TargetingTypeSelectNumber = value;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		m_Text = GetComponent<TMPro.TMP_Text>();
		gameObject.SetActive(false);
	}

	public void BattleStart()
	{
		m_BattleStarted = true;
		ElapseTime = 0f;
		CombatTime = 0f;
	}

	public void BattleEnd()
	{
		m_BattleStarted = false;
	}

	private void LateUpdate()
	{
		if (m_BattleStarted)
		{
			// ElapseTime sums the battle logic's own per-frame delta, and CombatTime sums Unity's
			// scaled deltaTime. RealTime is wall time since BattleStartTime, unaffected by
			// timeScale.
			ElapseTime += LSSceneLogicSingle<BattlePVPLogic>.mThis.BattleDelataTime;
			RealTime = UnityEngine.Time.realtimeSinceStartup - LSSceneLogicSingle<BattlePVPLogic>.mThis.BattleStartTime;
			CombatTime += UnityEngine.Time.deltaTime;
		}
		// The text is rewritten every frame even after BattleEnd, so the last timer values stay on
		// screen.
		m_Text.text = SUtil.Format("Elapse Time : {0}s\nReal Time : {1}s\n전투시간 : {2}s\nDirection : {3}\nTarget({4}) : {5}", ElapseTime, RealTime, CombatTime, DirectionType, m_TargetingTypeSelectNumber, TargetingType);
	}
}
