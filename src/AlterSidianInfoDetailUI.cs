/// <summary>
/// Shows a detail panel for one PVPActor and reports touches on it. Init copies the actor's name,
/// level, card count, class name with enchant level, and stats into the text fields. The Show
/// overloads store the touch callback, can refresh the fields through Init, and play the
/// TweenUIAnimator show only when the panel is not already visible. ShowForPVPLobbyActorInfo and
/// ShowForBatch set the show animation type before calling Show. OnPointerDown runs whichever
/// callback was stored last. m_Ani is fetched in Awake, so Show and Close rely on Awake having run.
/// </summary>
public class AlterSidianInfoDetailUI : MonoSingle<AlterSidianInfoDetailUI>, UnityEngine.EventSystems.IPointerDownHandler, UnityEngine.EventSystems.IEventSystemHandler
{
	[UnityEngine.SerializeField]
	private PVPCardUI m_CardInfo;

	[UnityEngine.SerializeField]
	private STText m_NameText;

	[UnityEngine.SerializeField]
	private STText m_LvText;

	[UnityEngine.SerializeField]
	private STText m_CardCountText;

	[UnityEngine.SerializeField]
	private UnityEngine.UI.Slider m_CardCountSlider;

	[UnityEngine.SerializeField]
	private STText m_ClassText;

	[UnityEngine.SerializeField]
	private STText m_ClassLvText;

	[UnityEngine.SerializeField]
	private STText m_BpText;

	[UnityEngine.SerializeField]
	private STText m_Aptext;

	[UnityEngine.SerializeField]
	private STText m_ValueText_HP;

	[UnityEngine.SerializeField]
	private STText m_ValueText_Ph_Atk;

	[UnityEngine.SerializeField]
	private STText m_ValueText_Mg_Atk;

	[UnityEngine.SerializeField]
	private STText m_ValueText_Ph_Def;

	[UnityEngine.SerializeField]
	private STText m_ValueText_Mg_Def;

	[UnityEngine.SerializeField]
	private STText m_ValueText_Hit_Rate;

	[UnityEngine.SerializeField]
	private STText m_ValueText_Dg_Rate;

	[UnityEngine.SerializeField]
	private STText m_ValueText_Atk_Spd;

	[UnityEngine.SerializeField]
	private STText m_ValueText_Luk;

	private System.Action m_TouchEvent;

	private TweenUIAnimator m_Ani;

	protected override void Awake()
	{
		base.Awake();
		// A TweenUIAnimator must sit on the same GameObject; without it m_Ani is null and every
		// Show or Close call throws.
		m_Ani = GetComponent<TweenUIAnimator>();
	}

	public void Init(PVPActor _actor)
	{
		m_CardInfo.Init(_actor);
		m_NameText.text = _actor.ServantTBL.Name;
		m_LvText.text = SUtil.Text(_actor.iLV);
		m_CardCountText.text = SUtil.Format("{0} / {1}", _actor.iCount, _actor.CARD_MAX);
		// The float casts keep the fraction, so 3 cards out of 10 give a slider value of 0.3.
		m_CardCountSlider.value = (float)_actor.iCount / (float)_actor.CARD_MAX;
		m_ClassText.text = DarkBravatiaHelper.GetClassNameIncludeEnchant(_actor.Class.ClassTBL.Name, _actor.Class.iEnchantLV);
		m_ClassLvText.text = SUtil.Text(_actor.Class.Level);
		m_BpText.text = SUtil.Text(_actor.BP);
		m_Aptext.text = SUtil.Text(_actor.AP);
		m_ValueText_HP.text = SUtil.Text(_actor.HP);
		m_ValueText_Ph_Atk.text = SUtil.Text(_actor.Ph_Atk);
		m_ValueText_Mg_Atk.text = SUtil.Text(_actor.Mg_Atk);
		m_ValueText_Ph_Def.text = SUtil.Text(_actor.Ph_Def);
		m_ValueText_Mg_Def.text = SUtil.Text(_actor.Mg_Def);
		// Rates are scaled for display, so a Hit_Rate of 0.25 reads "25 %".
		m_ValueText_Hit_Rate.text = SUtil.Format("{0} %", _actor.Hit_Rate * 100.0);
		m_ValueText_Dg_Rate.text = SUtil.Format("{0} %", _actor.Dg_Rate * 100.0);
		m_ValueText_Atk_Spd.text = SUtil.Text(_actor.Atk_Spd);
		m_ValueText_Luk.text = SUtil.Text(_actor.Luk);
	}

	public void Show(PVPActor _actor, System.Action onTouchEvent)
	{
		m_TouchEvent = onTouchEvent;
		Init(_actor);
		// The guard keeps an already visible panel from replaying its show animation, while Init
		// has still refreshed its contents.
		if (!m_Ani.IsShow)
		{
			m_Ani.Show(null);
		}
	}

	/// <summary>
	/// Replaces only the callback and shows the panel with whatever Init last wrote.
	/// </summary>
	public void Show(System.Action onTouchEvent)
	{
		m_TouchEvent = onTouchEvent;
		if (!m_Ani.IsShow)
		{
			m_Ani.Show(null);
		}
	}

	public void Close()
	{
		m_Ani.Hide(null);
	}

	public void ShowForPVPLobbyActorInfo(PVPActor _actor, System.Action onTouchEvent)
	{
		// The animation type has to be set before Show, because Show may start the animation at
		// once.
		m_Ani.m_ShowAnitype = TweenUIAnimator.AniType.MovePos;
		Show(_actor, onTouchEvent);
	}

	public void ShowForBatch(PVPActor _actor, System.Action onTouchEvent)
	{
		m_Ani.m_ShowAnitype = TweenUIAnimator.AniType.Fade;
		m_Rc.anchoredPosition = new UnityEngine.Vector2(0f, 100f);
		Show(_actor, onTouchEvent);
	}

	public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
	{
		// When no callback is stored, a touch does nothing; Close does not clear the stored
		// callback.
		if (m_TouchEvent != null)
		{
			m_TouchEvent();
		}
	}
}
