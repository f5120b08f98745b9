/*
 * Runs the presentation after an exploration on the map-spots screen. SetBattleLWF must be called
 * first: it reads the pending rewards into the battle feed id and a queue of servant arousal
 * animations. TouchCloseButton plays one queued animation per call, and each animation's hide
 * callback calls it again, so the queue drains in order before the caller's callback runs.
 * ShowBossAndPlayStory then takes one of three paths: boss appearance leading to the
 * ReadyForBattle scene, the clear story, or a level-up effect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MapSpotsBattleLWF : MonoBehaviour
{
	/// <summary>
	/// Taken from a ServantArousal reward, with values[0] as the servant uid and values[1] as the
	/// count.
	/// </summary>
	private struct ServantArousalInfo
	{
		public long uidServant;

		public int arousalCount;

		public ServantArousalInfo(long _uidServant, int _arousalCount)
		{
			uidServant = _uidServant;
			arousalCount = _arousalCount;
		}
	}

	[SerializeField]
	private UIView RewordPopUp;

	private ServantMakeupPlayer _servantMakeupPlayer;

	private EnemyAppearPlayer _enemyAppearPlayer;

	/// <summary>
	/// Zero means no battle follows; ShowBossAndPlayStory branches on it.
	/// </summary>
	private long _uidFeedBattle;

	private List<ServantArousalInfo> servantArousalInfos = new List<ServantArousalInfo>();

	private STParticleController _levelUpEffect;

	private System.Action _endOfAnimation;

	/// <summary>
	/// setReward resets the battle id for every exploreClear reward, so the last such reward
	/// decides whether a battle follows.
	/// </summary>
	public void SetBattleLWF()
	{
		foreach (LSHandler.Reward reward in LSUIHandler.Inst.rewards)
		{
			if (reward.category.Equals("exploreClear"))
			{
				setReward(reward);
			}
			if (LSHandler.isCorrectReward(reward, null, "ServantArousal", 0, 1))
			{
				servantArousalInfos.Add(new ServantArousalInfo(long.Parse(reward.values[0]), int.Parse(reward.values[1])));
			}
		}
	}

	/// <summary>
	/// Built lazily and reused. The prefab's x and y are kept while z is set to 0 under this
	/// transform, and the player stays inactive until Play.
	/// </summary>
	private void MakeServantMakeupPlayer()
	{
		if (!(_servantMakeupPlayer != null))
		{
			_servantMakeupPlayer = Object.Instantiate(Resources.Load<ServantMakeupPlayer>("prefab/animation/ServantMakeupPlayer"));
			Vector3 localPosition = _servantMakeupPlayer.transform.localPosition;
			_servantMakeupPlayer.transform.parent = base.transform;
			_servantMakeupPlayer.transform.localPosition = new Vector3(localPosition.x, localPosition.y, 0f);
			_servantMakeupPlayer.SetHideDelegate(EndOfServantArousalAnimation);
			_servantMakeupPlayer.gameObject.SetActive(false);
		}
	}

	private void MakeEnemyAppearPlayer()
	{
		if (!(_enemyAppearPlayer != null))
		{
			_enemyAppearPlayer = Object.Instantiate(Resources.Load<EnemyAppearPlayer>("prefab/animation/EnemyAppearPlayer"));
			Vector3 localPosition = _enemyAppearPlayer.transform.localPosition;
			_enemyAppearPlayer.transform.parent = base.transform;
			_enemyAppearPlayer.transform.localPosition = new Vector3(localPosition.x, localPosition.y, 0f);
			// When the boss animation hides, control moves to Battle and so to the battle scene.
			_enemyAppearPlayer.SetHideDelegate(Battle);
			_enemyAppearPlayer.gameObject.SetActive(false);
		}
	}

	private void ShowBattleLWF()
	{
		// Plays only when the stored id still maps to a battle feed; otherwise nothing is shown
		// and Battle is never reached.
		if (LSHandler.Inst.feeds.ContainsKey(_uidFeedBattle) && LSHandler.Inst.feeds[_uidFeedBattle] is LSHandler.FeedBattle)
		{
			SoundManager.Inst.PlayEffect(SoundEffect.LESSON_ENCOUNT_BOSS);
			_enemyAppearPlayer.Play((LSHandler.Inst.feeds[_uidFeedBattle] as LSHandler.FeedBattle).idEnemy);
		}
	}

	private void setReward(LSHandler.Reward reward)
	{
		_uidFeedBattle = 0L;
		switch (reward.type)
		{
		case "Battle":
			// The id is kept only if the feed exists and is a FeedBattle, so _uidFeedBattle is
			// either 0 or a valid battle feed at the time of this call.
			if (LSHandler.Inst.feeds.ContainsKey(long.Parse(reward.values[0])) && LSHandler.Inst.feeds[long.Parse(reward.values[0])] is LSHandler.FeedBattle)
			{
				_uidFeedBattle = long.Parse(reward.values[0]);
			}
			break;
		}
	}

	private void EndOfServantArousalAnimation()
	{
		// The stored callback is passed again, so once the queue is empty the original caller's
		// callback finally runs.
		TouchCloseButton(_endOfAnimation);
	}

	private void Battle()
	{
		LSUIHandler.Inst.dicSceneData.Remove("MapSpots");
		// Scene data is cleared first, then the scene load waits one second through Invoke.
		Invoke("GoReadyForBattle", 1f);
	}

	private void GoReadyForBattle()
	{
		// The feed is looked up again at load time, so it must still exist one second after
		// Battle.
		LSUIHandler.Inst.readyForBattleData.feedBattle = LSHandler.Inst.feeds[_uidFeedBattle] as LSHandler.FeedBattle;
		SceneManager.Inst.LoadSceneAsync("ReadyForBattle");
	}

	/// <summary>
	/// Example: with two queued entries, this call plays the first, its hide plays the second, and
	/// the second's hide runs endOfAnimation. With an empty queue the callback runs at once.
	/// </summary>
	public void TouchCloseButton(System.Action endOfAnimation = null)
	{
		_endOfAnimation = endOfAnimation;
		if (RewordPopUp.gameObject.activeInHierarchy)
		{
			AnimationEffect.PopupHideAnimation(RewordPopUp);
		}
		if (servantArousalInfos.Count > 0)
		{
			MakeServantMakeupPlayer();
			_servantMakeupPlayer.Play(servantArousalInfos[0].uidServant, servantArousalInfos[0].arousalCount);
			servantArousalInfos.RemoveAt(0);
		}
		else if (endOfAnimation != null)
		{
			endOfAnimation();
		}
	}

	public void ShowBossAndPlayStory(int idExploreSpot, int idSpot)
	{
		if (_uidFeedBattle != 0)
		{
			MakeEnemyAppearPlayer();
			ShowBattleLWF();
		}
		else
		{
			// An unknown explore spot ends here with no story, effect or battle.
			if (!Datatable.Inst.dtSpot.ContainsKey(idExploreSpot))
			{
				return;
			}
			// Only a non-boss spot with a clear dialog, where the explored spot equals idSpot,
			// opens the story scene.
			if (Datatable.Inst.dtSpot[idExploreSpot].Boss == "0" && Datatable.Inst.dtSpot[idExploreSpot].ClearDialog > 0 && idExploreSpot == idSpot)
			{
				LSUIHandler.Inst.storyTextID = Datatable.Inst.dtSpot[idExploreSpot].ClearDialog;
				SceneManager.Inst.LoadSceneAsync("StoryPlayer");
				return;
			}
			Mate.Inst.LoadMate(9, 0, delegate
			{
				bool levelUp = false;
				// A copy of the rewards list is scanned; any LV reward turns on the level-up
				// effect.
				List<LSHandler.Reward> list = new List<LSHandler.Reward>(LSHandler.Inst.rewards);
				for (int i = 0; i < list.Count; i++)
				{
					if (LSHandler.isCorrectReward(list[i], null, "LV", 0))
					{
						levelUp = true;
					}
				}
				if (levelUp)
				{
					StartCoroutine(PlayLevelUpEffect());
				}
			});
		}
	}

	/// <summary>
	/// Coroutine that yields one frame at a time until the effect stops playing.
	/// </summary>
	private IEnumerator PlayLevelUpEffect()
	{
		MakeLevelUpEffect();
		_levelUpEffect.Play();
		while (_levelUpEffect.isPlaying)
		{
			yield return 0;
		}
	}

	private void MakeLevelUpEffect()
	{
		if (!(_levelUpEffect != null))
		{
			_levelUpEffect = Object.Instantiate(Resources.Load<STParticleController>("prefab/animation/Levelup_eff01"));
			Vector3 localPosition = _levelUpEffect.transform.localPosition;
			// Unlike the animation players, this is parented to this object's parent and keeps its
			// prefab local position, including z.
			_levelUpEffect.transform.parent = base.transform.parent;
			_levelUpEffect.transform.localPosition = localPosition;
			_levelUpEffect.SetSpeed(1f);
			_levelUpEffect.gameObject.SetActive(false);
		}
	}
}
