/*
 * Shows the end-of-match PVP popup. Show picks win or lose visuals, counts the score up or down
 * over one second, returns reward items left from an earlier showing to the pool and adds one
 * pooled item per reward pack found in the pack table. It stores the end callback, which
 * OnClick_OK hands to the hide animation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class PVPBattleResultPopup : MonoSingle<PVPBattleResultPopup>
{
	[SerializeField]
	private GameObject m_WinScoreImage;

	[SerializeField]
	private GameObject m_LoseScoreImage;

	[SerializeField]
	private GameObject m_UpEffect;

	[SerializeField]
	private GameObject m_DownEffect;

	[SerializeField]
	private STText m_ScoreDescText;

	[SerializeField]
	private STText m_ResultDescText;

	[SerializeField]
	private TMP_Text m_ScoreText;

	[SerializeField]
	private Transform m_BattleRewardPackItemsPivot;

	private TweenUIAnimator m_Ani;

	private IDictionary rewards;

	private Action m_EndCB;

	protected override void Awake()
	{
		base.Awake();
		// Pre-creates three pooled reward items for Show to draw from.
		MonoPoolObject.BuildPool<BattleRewardPackItem>(3);
		m_Ani = GetComponent<TweenUIAnimator>();
	}

	public void Show(bool win, int currentScore, int scoreDelta, Dictionary<int, List<LSHandler.Reward>> packs, Action _EndCB)
	{
		m_WinScoreImage.SetActive(win);
		m_LoseScoreImage.SetActive(!win);
		// A zero change shows neither the up nor the down effect.
		if (scoreDelta != 0)
		{
			m_UpEffect.SetActive(win);
			m_DownEffect.SetActive(!win);
		}
		else
		{
			m_UpEffect.SetActive(false);
			m_DownEffect.SetActive(false);
		}
		// Tween starts from the previous score; current 1020 with delta 20 counts from 1000 up to
		// 1020.
		int scoreFrom = currentScore - scoreDelta;
		LeanTween.value(m_ScoreText.gameObject, scoreFrom, currentScore, 1f).setOnUpdate(delegate(float val)
		{
			m_ScoreText.text = SUtil.Text((int)val);
		});
		List<BattleRewardPackItem> componets = ListPool<BattleRewardPackItem>.Get();
		m_BattleRewardPackItemsPivot.GetChildrens(ref componets);
		// Items left from a previous Show go back to the pool before new ones are added.
		if (componets.Count > 0)
		{
			for (int i = 0; i < componets.Count; i++)
			{
				BattleRewardPackItem item = componets[i];
				MonoPoolObjectHelper.ReleasePoolObject(item);
			}
		}
		ListPoolHelper.ReleasePoolList(componets);
		m_EndCB = _EndCB;
		if (win)
		{
			// The absolute value is shown, so a loss of -15 appears as 15 in the down text.
			m_ScoreDescText.text = SUtil.Format(DatatableManager.GetUIText(UIText.PVP_SCORE_UP_TEXT), Mathf.Abs(scoreDelta));
		}
		else
		{
			m_ScoreDescText.text = SUtil.Format(DatatableManager.GetUIText(UIText.PVP_SCORE_DOWN_TEXT), Mathf.Abs(scoreDelta));
		}
		if (packs.Count > 0)
		{
			// Only the pack IDs are used; pack IDs missing from the pack table are skipped.
			foreach (int id2 in packs.Keys)
			{
				_Datatable.PvPPack value;
				if (Datatable.Inst.dtPvPPack.TryGetValue(id2, out value))
				{
					BattleRewardPackItem battleRewardPackItem = MonoPoolObject.Get<BattleRewardPackItem>();
					battleRewardPackItem.Init(value);
					m_BattleRewardPackItemsPivot.AddChild(battleRewardPackItem);
				}
			}
		}
		PVPMainSceneLogic.SetRemainRewardText(m_ResultDescText);
		m_Ani.Show(null);
	}

	/// <summary>
	/// Turns a list of row lists into rewards: element 0 is the category, element 1 the type and
	/// any later elements become values, with null stored as an empty string.
	/// </summary>
	private List<LSHandler.Reward> Make(IList l)
	{
		List<LSHandler.Reward> rewards = new List<LSHandler.Reward>();
		AL.Util.ForEach(l, delegate(IList r)
		{
			LSHandler.Reward reward2 = new LSHandler.Reward();
			reward2.category = r[0].ToString();
			reward2.type = r[1].ToString();
			if (r.Count > 2)
			{
				for (int n2 = 2; n2 < r.Count; n2++)
				{
					reward2.values.Add((r[n2] != null) ? r[n2].ToString() : string.Empty);
				}
			}
			rewards.Add(reward2);
		});
		return rewards;
	}

	public void OnClick_OK()
	{
		m_Ani.Hide(m_EndCB);
	}
}
