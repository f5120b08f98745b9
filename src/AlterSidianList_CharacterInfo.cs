/*
 * Draws a servant's portrait, small class emblem, BP and optional AP text, or an empty placeholder
 * when given no servant. Portrait work goes through a PvpTumbnailFrameUI on the same GameObject.
 * The emblem loader is fetched once in Awake and reused by each Init.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AlterSidianList_CharacterInfo : MonoBehaviour
{
	[SerializeField] private List<Sprite> m_PlaceSprites;
	[SerializeField] private Image m_PlaceNumberImage;

	[SerializeField] private Text m_BpText;
	[SerializeField] private Text m_ApText;
    [SerializeField] private Image m_ClassEmblem;

	[SerializeField] private GameObject m_ShowGroup;

    private PVPActor m_Actor;
    private UIImageEmblemLoader m_EmblemLoader;

	public int m_PlaceIndex = -1;
    public PVPActor Actor { get { return m_Actor; } }

    private void Awake()
    {
        m_EmblemLoader = m_ClassEmblem.GetOrAddComponent<UIImageEmblemLoader>();
    }
    public void SetPlaceIndex(int index)
	{
		m_PlaceIndex = index;
        // The index picks a sprite from m_PlaceSprites, so it must lie within that list's range.
        m_PlaceNumberImage.sprite = m_PlaceSprites[m_PlaceIndex];
	}

	public void Init(PVPActor _actor)
	{
        m_Actor = _actor;
		if (_actor != null)
		{
            GetComponent<PvpTumbnailFrameUI>().TumbnailImage.gameObject.SetActive(true);

            GetComponent<PvpTumbnailFrameUI>().Init(_actor);
            GetComponent<PvpTumbnailFrameUI>().LoadTextures();

           m_EmblemLoader.gameObject.SetActive(true);
           m_EmblemLoader.LoadTexture(_actor.Class.ClassTBL, UIImageEmblemLoader.SizeDef.Small);
            m_BpText.text = SUtil.Text(_actor.BP);

			// AP text is optional; prefabs that leave this field unassigned skip it in both
			// branches.
			if (m_ApText != null)
				m_ApText.text = _actor.APText;
		}
		else
		{
            // With no servant, the portrait is hidden and its frame is restored, so a reused slot
            // shows no leftover picture.
            GetComponent<PvpTumbnailFrameUI>().TumbnailImage.gameObject.SetActive(false);
            GetComponent<PvpTumbnailFrameUI>().RestoreFrame();
            m_EmblemLoader.gameObject.SetActive(false);
            m_BpText.text = string.Empty;
		
			if (m_ApText != null)
				m_ApText.text = string.Empty;
		}
    }

	public void On_Click_TeamMember()
	{
	}

	public void On_TouchLongtTime_TeamMember()
	{
	}
}
