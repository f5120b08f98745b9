/*
 * Displays one pooled PVP lobby slot. Init stores the actor, handler and flags, then either fills
 * the thumbnail, class emblem and BP/AP texts or, for a null actor, empties them. Refresh replays
 * Init from the stored fields, and ClearActor nulls the actor first, which empties the slot.
 * Clicks and long presses go to the stored handler. Releasing the slot to the pool drops the
 * handler and place index.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class Pvp_LobbyCharacterInfo : MonoPoolObject
{
    [SerializeField]
    private List<Sprite> m_PlaceSprites;

    [SerializeField]
    private Image       m_PlaceNumberImage;

    [SerializeField]
    private Text        m_BpText;

    [SerializeField]
    private Text        m_ApText;

    [SerializeField]
    private Image       m_ClassEmblem;

    [SerializeField]
    private GameObject  m_ShowGroup;

    [SerializeField]
    private GameObject  m_HiddenGroup;

    [SerializeField]
    private GameObject  m_ClassTextGroup;

    private UIImageEmblemLoader m_EmblemLoader;

	private PVPActor m_Actor;

    private ILobbyCharactorEventHandeler m_Handler;
  
	private bool m_isMyActor;

    /// <summary>
    /// -1 means no place; any other value indexes m_PlaceSprites.
    /// </summary>
    public int m_PlaceIndex = -1;

    private bool m_IsHidden;

    protected override void Awake()
    {
        base.Awake();
        // The emblem loader lives on the class emblem image's object and is added there if absent.
        m_EmblemLoader = m_ClassEmblem.GetOrAddComponent<UIImageEmblemLoader>();
    }

    public PVPActor Actor
    {
        get { return m_Actor; }
    }

    public bool IsMyActor
    {
        get { return m_isMyActor; }
    }

    public void SetPlaceIndex(int index)
    {
        m_PlaceIndex = index;

        // -1 hides the place number. Any other value must be a valid index into m_PlaceSprites,
        // for example 0 shows its first sprite.
        if (index == -1)
        {
             m_PlaceNumberImage.gameObject.SetActive(false);
        }
        else
        {
            m_PlaceNumberImage.gameObject.SetActive(true);
            m_PlaceNumberImage.sprite = m_PlaceSprites[m_PlaceIndex];
        }
        
    }

    public void Refresh()
    {
        // Reruns Init with the stored values so the slot redraws without the caller passing them
        // again.
        Init(m_isMyActor, m_Actor, m_IsHidden, m_Handler);
    }

    public void ClearActor()
    {
        m_Actor = null;
        Refresh();
    }

    public Pvp_LobbyCharacterInfo Init(bool isMyActor,PVPActor _actor,bool isHidden,ILobbyCharactorEventHandeler handler)
    {
        m_Actor = _actor;
        m_Handler = handler;
        m_isMyActor = isMyActor;
        m_IsHidden = isHidden;
            
        // PvpTumbnailFrameUI must be on this same object, because both branches fetch it with
        // GetComponent.
        if (_actor != null)
        {
            GetComponent<PvpTumbnailFrameUI>().TumbnailImage.gameObject.SetActive(true);

            GetComponent<PvpTumbnailFrameUI>().Init(_actor);
            GetComponent<PvpTumbnailFrameUI>().LoadTextures();

            m_EmblemLoader.gameObject.SetActive(true);
            m_EmblemLoader.LoadTexture(_actor.Class.ClassTBL, UIImageEmblemLoader.SizeDef.Small);
            // The class text group and the AP text are optional and are touched only when
            // assigned.
            if (m_ClassTextGroup != null)
            {
                m_ClassTextGroup.SetActive(true);
            }
            m_BpText.text = SUtil.Text(_actor.BP);
            if (m_ApText != null)
                m_ApText.text = _actor.APText;
        }
        else
        {
            GetComponent<PvpTumbnailFrameUI>().TumbnailImage.gameObject.SetActive(false);

            GetComponent<PvpTumbnailFrameUI>().RestoreFrame();

            m_EmblemLoader.gameObject.SetActive(false);
            if (m_ClassTextGroup != null)
            {
                m_ClassTextGroup.SetActive(false);
            }
            m_BpText.text = string.Empty;
            if (m_ApText != null)
                m_ApText.text = string.Empty;
        }

            

        // The hidden flag is independent of the actor: exactly one of the two groups ends up
        // active.
        m_ShowGroup.SetActive(!isHidden);
        m_HiddenGroup.SetActive(isHidden);

        
        return this;
    }
	


	public void On_Click_TeamMember()
	{
        if (m_Handler != null)
        {
            m_Handler.OnClick_LobbyActor(this);
        }
	}

    // 길게누를 경우 발동
    public void On_TouchLongtTime_TeamMember()
    {
        if (m_Handler != null)
        {
            m_Handler.OnTouchLongTime_LobbyActor(this);
        }
    }
    public override void OnReleasePoolObject()
    {
        base.OnReleasePoolObject();

        // Only the place index and handler are reset, so clicks do nothing until the next Init
        // supplies a handler.
        m_PlaceIndex = -1;
        m_Handler = null;
    }

}
