/*
 * Fills one team's panel in the PVP lobby. Init writes the name, battle power, score and win/loss
 * text, fills each character slot from the actor list, and loads the lead servant's battle image
 * into a sprite. Awake sorts the slot list by place index so list positions match place indices.
 * Slot clicks come back through the handler methods. These open the AP charge-or-remove dialog,
 * actor selection or a detail popup, depending on whose slot it is and whether it holds an actor.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using LitJson;


public class PvpLobbyTeamUI : MonoPoolObject, ILobbyCharactorEventHandeler
{
	public List<Pvp_LobbyCharacterInfo> m_PvpCharacterInfos;

	public STText m_NameText;
	public STText m_ScoreText;
	public STText m_BPText;
	public STText m_WinLoseText;
	public Image m_BattleImage;
	Sprite m_CreatedSprite;

	bool m_isMyTeam;
	public bool IsMyTeam { get { return m_isMyTeam; } }


	protected override void Awake()
	{
		base.Awake();
		// InitCharacterInfo indexes this list by place index. Sorting here makes slot i the one
		// whose place index is i.
		m_PvpCharacterInfos.Sort((Pvp_LobbyCharacterInfo left, Pvp_LobbyCharacterInfo right) =>
		{
			if (left.m_PlaceIndex < right.m_PlaceIndex)
				return -1;
			if (left.m_PlaceIndex > right.m_PlaceIndex)
				return 1;
			return 0;
		}
		);
	}

	public void Init(bool isMyTeam, int score, int winCount, int totalBattleCount, string userName, int servantID,
		List<PVPActor> _actors, PVPDeck deck, int HiddenPlaceIndex = -1)
	{
		m_isMyTeam = isMyTeam;
		m_NameText.text = userName;

		// Battle power comes from the deck when one is given and is otherwise computed from the
		// actors.
		m_BPText.text = deck == null ? SUtil.Text(GameExtend.BP(_actors)) : SUtil.Text(deck.iBP);
		m_ScoreText.text = SUtil.Text(score);

		float winRate = 0.0f;
		// With zero battles the rate stays at 0 instead of dividing by zero; 3 wins out of 4
		// battles gives 75.
		if (totalBattleCount != 0)
			winRate = ((float)winCount / (float)totalBattleCount) * 100.0f;

		m_WinLoseText.text = SUtil.Format(DatatableManager.GetUIText(UIText.PVP_WIN_LOSE_RATE), totalBattleCount, winCount, winRate);

		// There must be no more actors than slots. The default HiddenPlaceIndex of -1 hides no
		// slot, because i starts at 0.
		for (int i = 0; i < _actors.Count; ++i)
		{
			InitCharacterInfo(i, _actors[i], HiddenPlaceIndex == i);
		}



		// 리드마스터 이미지
		_Datatable.ServantArousal servantArousal;
		Datatable.Inst.dtServantArousal.TryGetValue(servantID, out servantArousal);
		ResourceManager.Inst.LoadTexture(servantArousal.BattleImage, (Texture texture) =>
		{
			// The sprite from an earlier Init is destroyed, so each panel keeps at most one
			// created sprite.
			if (m_CreatedSprite != null)
				UnityEngine.Object.Destroy(m_CreatedSprite);
			m_CreatedSprite = Sprite.Create(texture as Texture2D, PVPCard.m_BattleImageBigSliceRect, new Vector2(0.5f, 0.5f));
			m_BattleImage.sprite = m_CreatedSprite;
		});
	}

	public void InitCharacterInfo(int placeIndex, PVPActor _actor, bool isHidden)
	{
		m_PvpCharacterInfos[placeIndex].Init(m_isMyTeam, _actor, isHidden, this);
	}

	public void RefreshCharacterInfo()
	{
		for (int i = 0; i < m_PvpCharacterInfos.Count; ++i)
		{
			if (m_PvpCharacterInfos[i] != null)
				m_PvpCharacterInfos[i].Refresh();
		}
	}


	public void OnClick_LobbyActor(Pvp_LobbyCharacterInfo info)
	{
		if (info.IsMyActor)
		{
			// An own actor with no AP opens the charge-or-remove dialog. Charging refreshes the
			// slot, and removal empties it.
			if (info.Actor != null && info.Actor.AP == 0)
			{
				BattleLobbyLogic.MsgBox_APChargeOrRemove(info, (BattleLobbyLogic.ChargeResultType resultType) =>
				{
					if (resultType == BattleLobbyLogic.ChargeResultType.ChargeOK)
					{
						info.Refresh();
					}
					else if (resultType == BattleLobbyLogic.ChargeResultType.RemoveOK)
					{
						info.ClearActor();
					}
				});
			}
			else
			{
				// Otherwise the actor picker opens for this place, but only when the player owns
				// at least one actor to choose.
				if (LSHandler.m_MyPVPData.m_AlterSidians.Count > 0)
				{
					MonoSingle<PvpActorSelectUI>.mThis.Show(info.m_PlaceIndex);
				}
			}
		}
		else
		{
			if (info.Actor != null)
			{
				// The touch blocker stays on until the detail popup's close callback turns it off.
				MonoSingle<TouchBlockForPopUp>.mThis.Block = true;
				MonoSingle<AlterSidianInfoDetailUI>.mThis.ShowForPVPLobbyActorInfo(info.Actor, () =>
				{
					MonoSingle<TouchBlockForPopUp>.mThis.Block = false;
					MonoSingle<AlterSidianInfoDetailUI>.mThis.Close();
				});
			}
		}
	}

	public void OnTouchLongTime_LobbyActor(Pvp_LobbyCharacterInfo info)
	{
		// A long press shows details only for the player's own filled slots. Enemy slots do the
		// same on a normal click.
		if (info.Actor != null && info.IsMyActor == true)
		{
			MonoSingle<TouchBlockForPopUp>.mThis.Block = true;
			MonoSingle<AlterSidianInfoDetailUI>.mThis.ShowForPVPLobbyActorInfo(info.Actor, () =>
			{
				MonoSingle<TouchBlockForPopUp>.mThis.Block = false;
				MonoSingle<AlterSidianInfoDetailUI>.mThis.Close();
			});
		}
	}
}
