/*
 * Shows one opponent entry in the PVP lobby. Init fills the shared team fields through the base
 * class, writes the "n/total" order label and asks the referee data whether a battle can start.
 * When it cannot, every child Graphic gets one fresh copy of the lobby's grayscale material and
 * the done marker is shown; otherwise the materials are cleared and the marker is hidden.
 * ToGrayAni later animates that copy's grayscale value, and OnDestroy frees it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EnemyTeamUI : PvpLobbyTeamUI
{
	[SerializeField]
	STText m_MyOrderText;

	[HideInInspector]
	public int m_MyIndex;

	LSHandler.PVPRefereceData m_PVPData;

	[SerializeField]
	STButton m_BattleStartBtn;

	[SerializeField]
	GameObject m_DoneImage;

	Material m_GrayMatInstance;

	public LSHandler.PVPRefereceData PVPData
	{
		get { return m_PVPData; }
	}

	/// <summary>
	/// Returns the started coroutine so a caller can yield on it. Nothing is animated while the
	/// battle button is still interactable.
	/// </summary>
	public Coroutine ToGrayAni(float time, float delay)
	{
		return StartCoroutine(ToGrayAniRoutine(time, delay));
	}

	IEnumerator ToGrayAniRoutine(float time, float delay)
	{
		if (m_BattleStartBtn.interactable == false)
		{
			Graphic[] images = GetComponentsInChildren<Graphic>();

			// The done marker starts hidden at double scale. After the delay it appears and
			// shrinks to normal size while the grayscale value rises from 0 to 1 over the same
			// time.
			m_DoneImage.transform.localScale = Vector3.one * 2.0f;
			m_DoneImage.SetActive(false);

			int teenID = LeanTween.delayedCall(gameObject, delay, () =>
			{
				m_DoneImage.SetActive(true);
				LeanTween.scale(m_DoneImage, Vector3.one, time).setEase(LeanTweenType.easeInExpo);

				teenID = LeanTween.value(gameObject, 0.0f, 1.0f, time).setOnUpdate((float val) =>
				{
					images = GetComponentsInChildren<Graphic>();
					if (images != null)
					{
						for (int i = 0; i < images.Length; i++)
						{
							// Init gives every child graphic the same material instance, so
							// writing the value through one graphic changes all graphics still
							// using that instance.
							images[i].material.SetFloat("_GrayscaleAmount", val);
							break;
						}
					}
				}).uniqueId;
			}).uniqueId;

			// teenID first holds the delayed call's ID. Once the delay fires, the callback
			// replaces it with the value tween's ID, so this loop waits through both phases.
			while (teenID.IsTweening())
				yield return null;
		}
	}

	public void Init(string userName, int servantID, int score, int win, int totalbattleCount,
		List<PVPActor> _actors, int myIndex, int EnemyAllCount, LSHandler.PVPRefereceData _PvpData)
	{
		Init(false, score, win, totalbattleCount, userName,
						servantID, _actors, null);

		m_MyIndex = myIndex;
		// The order label is one-based: myIndex 0 with EnemyAllCount 5 shows "1/5".
		m_MyOrderText.text = SUtil.Format("{0}/{1}", myIndex + 1, EnemyAllCount);

		m_PVPData = _PvpData;

		m_BattleStartBtn.interactable = m_PVPData.IsBattleEnable();
		if (m_BattleStartBtn.interactable == false)
		{
			Graphic[] imgs = GetComponentsInChildren<Graphic>();
			if (imgs != null)
			{
				// Init can run again on a reused entry, so the previous material copy is destroyed
				// before a new copy replaces it.
				if (m_GrayMatInstance != null)
					Destroy(m_GrayMatInstance);
				var newMat = GameObject.Instantiate(BattleLobbyLogic.mThis.m_GrayScaleMat);
				m_GrayMatInstance = newMat;
				for (int i = 0; i < imgs.Length; i++)
				{
					imgs[i].material = newMat;
				}
			}
			m_DoneImage.SetActive(true);
		}
		else
		{
			Graphic[] imgs = GetComponentsInChildren<Graphic>();
			if (imgs != null)
			{
				for (int i = 0; i < imgs.Length; i++)
				{
					// A null material returns each graphic to its default material, which undoes
					// an earlier gray state.
					imgs[i].material = null;
				}
			}
			m_DoneImage.SetActive(false);
		}
	}

	public void LockBattleStartButton()
	{
		m_BattleStartBtn.interactable = false;
	}

	public void ResetBattleStartButton()
	{
		// Rebuilds interactability from the stored referee data, which undoes
		// LockBattleStartButton. Init must have stored that data first.
		m_BattleStartBtn.interactable = m_PVPData.IsBattleEnable();
	}

	public void OnClickBattle()
	{
		// Hands this entry to the lobby logic with an empty completion callback.
		BattleLobbyLogic.mThis.DoBattle(this, () => { });
	}

	void OnDestroy()
	{
		if (m_GrayMatInstance != null)
			Destroy(m_GrayMatInstance);
	}
}
