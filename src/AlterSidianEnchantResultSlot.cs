/// <summary>
/// Fills one enchant-result slot from an EnchantClassData record: the skill level and level texts,
/// a class emblem loaded through SETool.LoadSprite, and success or fail markers with a price picked
/// by the State argument. SetData is the only method. Success shows the gold value. None hides both
/// markers and shows 0. Fail shows the gold value with the fail marker, unless the class uid is
/// already among the player's AlterSidian classes.
/// </summary>
public class AlterSidianEnchantResultSlot : UnityEngine.MonoBehaviour
{
	public enum State
	{
		Fail,
		Success,
		None
	}

	public EnchantClassResult_ClassInfo list_classInfo;

	[UnityEngine.SerializeField]
	private STText m_ClassSkillLvText;

	[UnityEngine.SerializeField]
	private STText m_ClassLvText;

	[UnityEngine.SerializeField]
	private STText m_Enchant_Price_Text;

	[UnityEngine.SerializeField]
	private AlterSidianClassThumnail classThumnail;

	[UnityEngine.SerializeField]
	private UnityEngine.UI.Image classImage;

	[UnityEngine.SerializeField]
	private UnityEngine.UI.Image successImage;

	[UnityEngine.SerializeField]
	private UnityEngine.UI.Image failImage;

	private PVPClass _pvpClass;

	private string mileage_text_fomat = "{0}/{1}";

	private State _state = State.None;

	public void SetData(EnchantClassData pvpClassData, State state)
	{
		m_ClassSkillLvText.text = SUtil.Text(pvpClassData.skillLv);
		m_ClassLvText.text = SUtil.Text(pvpClassData.lv);
		// The emblem is assigned inside the callback, so classImage changes only when LoadSprite
		// invokes it.
		SETool.LoadSprite(Datatable.Inst.dtPvPServantClass[pvpClassData.classID].EmblemBigSizeImage, delegate(UnityEngine.Sprite sprite)
		{
			classImage.sprite = sprite;
		});
		switch (state)
		{
		case State.Fail:
			successImage.gameObject.SetActive(false);
			failImage.gameObject.SetActive(true);
			m_Enchant_Price_Text.text = SUtil.Text(pvpClassData.gold);
			// A failed result for a uid the player already holds is displayed like None: the fail
			// marker is hidden again and the price reads 0.
			if (LSHandler.m_MyPVPData.m_AlterSidianClasses.ContainsKey(pvpClassData.uid))
			{
				failImage.gameObject.SetActive(false);
				m_Enchant_Price_Text.text = SUtil.Text(0);
			}
			break;
		case State.None:
			successImage.gameObject.SetActive(false);
			failImage.gameObject.SetActive(false);
			m_Enchant_Price_Text.text = SUtil.Text(0);
			break;
		case State.Success:
			successImage.gameObject.SetActive(true);
			failImage.gameObject.SetActive(false);
			m_Enchant_Price_Text.text = SUtil.Text(pvpClassData.gold);
			break;
		}
	}
}
