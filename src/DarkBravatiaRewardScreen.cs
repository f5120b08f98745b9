/*
 * Singleton reward screen that sorts rewards into small slots (AlterSidian, AlterSidianClass,
 * Item) and big slots (Gold, DarkCrystal, DarkEther, GuildPoint with a positive first value). Any
 * other type is dropped. SetData clears both scroll views and adds one cell every 0.2 seconds
 * through InvokeRepeating, all small cells first and then the big ones. isPlay stays true until
 * the last cell is added, and Hide does nothing while it is set. On_Touch still fires the touch
 * delegate once even then.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
public class DarkBravatiaRewardScreen : MonoSingle<DarkBravatiaRewardScreen>
{
    [SerializeField]
    private VScrollView smallRewardSlotScrollView;

    [SerializeField]
    private GameObject smallRewardSlotPrefab;

	[SerializeField]
	private VScrollView bigRewardSlotScrollView;
	
	[SerializeField]
	private GameObject bigRewardSlotPrefab;

	[SerializeField]
	private GameObject UIKietBlockImageView;
	List<LSHandler.Reward> _rewards;
	/// <summary>
	/// Index of the next reward to add to its scroll view, advanced once per tick.
	/// </summary>
	int _smallShowIndex = 0;
	int _bigShowIndex = 0;
	/// <summary>
	/// Blocks Hide until the reveal finishes or there is nothing to show.
	/// </summary>
	bool isPlay = false;
    Action _endDelegate;
	private Action _touchDelegate;
	TweenUIAnimator m_Ani;
	private List<LSHandler.Reward> _smallRewards = new List<LSHandler.Reward>();
	private List<LSHandler.Reward> _bigRewards = new List<LSHandler.Reward>();

	protected override void Awake()
	{
		// The screen starts inactive with the block image off. m_Ani is optional; AnimationEffect
		// is used when it is missing.
		base.Awake();
		m_Ani = GetComponent<TweenUIAnimator>();
		gameObject.SetActive(false);
		UIKietBlockImageView.SetActive(false);
	}

    public void Show(List<LSHandler.Reward> rewards ,Action touchDelegate=null ,Action endDelegate = null)
    {
        isPlay = true;
		_smallRewards.Clear();
		_bigRewards.Clear();
        UIKietBlockImageView.SetActive(true);
		_smallShowIndex = 0;
		_bigShowIndex = 0;
        _endDelegate = endDelegate;
		_touchDelegate = touchDelegate;
        _rewards = rewards;

		for(int i = 0; i < _rewards.Count; i++)
		{
			if (_rewards[i].type == "AlterSidian" ||
				_rewards[i].type == "AlterSidianClass" ||
				_rewards[i].type == "Item")
			{
				_smallRewards.Add(_rewards[i]);
			}
			else if (_rewards[i].type == "Gold" ||
				_rewards[i].type == "DarkCrystal" ||
				_rewards[i].type == "DarkEther" ||
				_rewards[i].type == "GuildPoint")
			{
				int value = 0;
				// TryParse leaves 0 on failure, so values such as "0" or "abc" are skipped and
				// "150" is kept.
				int.TryParse(_rewards[i].values[0],out value);
                if (value <= 0)
                {
                    continue;
                }
				_bigRewards.Add(_rewards[i]);
			}
		}

        // With nothing to show, isPlay is cleared first so that On_Touch can run the hide
        // animation and fire the touch delegate. The screen itself is never activated in this
        // case.
        if (_smallRewards.Count==0 && _bigRewards.Count == 0)
        {
            isPlay = false;
            On_Touch();
            return;
        }

        gameObject.SetActive(true);

		if (m_Ani != null)
			m_Ani.Show(null);
		else
			AnimationEffect.PopupShowAnimation (gameObject);
        SetData();
	}

	// 패널 터치 시
	public void On_Touch() 
	{
		Hide();
		if( _touchDelegate != null)
		{
			_touchDelegate();
			_touchDelegate = null;
		}
	}

	public void Hide()
	{
		// While isPlay is true the request is ignored. The end delegate is handed to whichever
		// hide animation runs.
		if (!isPlay)
		{
			if (m_Ani != null)
				m_Ani.Hide(_endDelegate);
			else
				AnimationEffect.PopupHideAnimation(gameObject, _endDelegate);
			UIKietBlockImageView.SetActive(false);
		}
	}
	/// <summary>
	/// Sets the cell factories and clears old children before starting the tick with no delay.
	/// </summary>
	private void SetData()
	{
		smallRewardSlotScrollView.Init(null);
		smallRewardSlotScrollView.makeCellDelegate = MakeSmallRewardSlot;

		bigRewardSlotScrollView.Init(null);
		bigRewardSlotScrollView.makeCellDelegate = MakeBigRewardSlot;

		MakeSmallSlotData();
		BigSlotData();
		InvokeRepeating("SmallSlotCreate", 0, 0.2f);
	}

	/// <summary>
	/// Each tick adds one cell. For example, with 2 small and 1 big reward the ticks at 0 s and 0.2
	/// s add small cells, 0.4 s adds the big cell, and 0.6 s stops. A big cell that throws is
	/// logged and skipped so the sequence keeps going. CancelInvoke stops every Invoke on this
	/// behaviour.
	/// </summary>
	public void SmallSlotCreate()
	{
		if (_smallShowIndex < _smallRewards.Count)
		{
            smallRewardSlotScrollView.AddItem(_smallShowIndex);
            _smallShowIndex++;
		}
		else if (_bigShowIndex < _bigRewards.Count)
		{
			try
			{
				bigRewardSlotScrollView.AddItem(_bigShowIndex);
				_bigShowIndex++;
			}
			catch (System.Exception e)
			{
				Debug.LogWarning(e);
				_bigShowIndex++;
			}
		}
		else
		{
			CancelInvoke();
			isPlay = false;
		}
	}
	public void MakeSmallSlotData()
	{
		smallRewardSlotScrollView.RemovePanelChild();
	}
	/// <summary>
	/// Adds every big cell at once, with no delay between them.
	/// </summary>
	public void BigSlotCreate()
	{
		for (int i = 0; i < _bigRewards.Count; i++)
		{
			bigRewardSlotScrollView.AddItem(i);
		}
	}
	public void BigSlotData()
	{
		bigRewardSlotScrollView.RemovePanelChild();
	}
	/// <summary>
	/// index is the position in _smallRewards that AddItem passes in.
	/// </summary>
	public GameObject MakeSmallRewardSlot(int index)
    {
		GameObject sendObject = null;
		PackSmallRewardSlot packSlot = null;
		sendObject = Instantiate (smallRewardSlotPrefab);
		packSlot = sendObject.GetComponent<PackSmallRewardSlot> ();
		packSlot.SetData (_smallRewards [index]);
        return sendObject;
    }
	public GameObject MakeBigRewardSlot(int index)
	{
		GameObject sendObject = null;
		PackBigRewardSlot packSlot = null;
		sendObject = Instantiate(bigRewardSlotPrefab);
		packSlot = sendObject.GetComponent<PackBigRewardSlot>();
		packSlot.SetData(_bigRewards[index]);
		return sendObject;
	}

    void Start()
    {

    }

    void Update()
    {

    }
	/// <summary>
	/// "Servant" becomes a "ServantID" reward with one value. Item, AlterSidian and
	/// AlterSidianClass split a comma list into several values. Every other type keeps its single
	/// raw value.
	/// </summary>
	private LSHandler.Reward MakeReward(string type, string value)
	{
		switch (type)
		{
		case "Servant":
		{
			return LSHandler.MakeReward(null, "ServantID", new string[]{value});
		}
		case "Item":
		{
			string[] data = value.Split(',');
			return LSHandler.MakeReward(null, type, data);
		}
		case "AlterSidian":
		{
			string[] data = value.Split(',');
			return LSHandler.MakeReward(null, type, data);
		}
		case "Gold":
		{
			return LSHandler.MakeReward(null, type, new string[]{value});
		}
		case "AlterSidianClass":
		{
			string[] data = value.Split(',');
			return LSHandler.MakeReward(null, type, data);
		}
		case "DarkCrystal":
		{
			return LSHandler.MakeReward(null, type, new string[]{value});
		}
		default:
		{
			return LSHandler.MakeReward(null, type, new string[]{value});
		}
		}
	}
}
