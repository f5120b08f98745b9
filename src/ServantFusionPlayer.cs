/*
 * Plays the fusion result animation for one base servant. Play loads the base and sub card
 * textures and starts the "Fusion01" clip, and a Fusion_Show_Result event passed to FireEvent
 * shows the result view. A tap or Skip speeds up the running stage fivefold, or, once nothing is
 * playing, hides the player. When makeupCount is above zero, hiding instead plays a makeup opening
 * effect and then hands over to a lazily created ServantMakeupPlayer, whose hide callback forwards
 * to the delegate given to SetHideDelegate; otherwise that delegate is called directly.
 */
using System;
using System.Collections;
using UnityEngine;

public class ServantFusionPlayer : MonoBehaviour
{
	private enum PlayState
	{
		None,
		Fusion,
		MakeupOpening
	}

	private const string ServantFusionAnimationClipName = "Fusion01";
	[SerializeField] private Animation _servantFusionAnimation;
	[SerializeField] private UIImageView _baseCardImageView;
	[SerializeField] private UIImageView _subCardImageView;
	[SerializeField] private ServantFusionResultView _servantFusionResultView;

	private ServantMakeupOpen _servantMakeupOpen;
	private ServantMakeupPlayer _servantMakeupPlayer;
	private long _uidBaseServant;
	private int _fusionCount;
	private int _makeupCount;

	/// <summary>
	/// Tracks which stage is running; taps and Skip branch on it.
	/// </summary>
	private PlayState _isPlaying = PlayState.None;
	private Action _hideDelgate = null;
	#region MonoBehaviour function

	private void MakeServantMakeupOpen()
	{
		if (_servantMakeupOpen != null)
		{
			return;
		}

		// Created from Resources once, placed beside this player at the same local position, and
		// left inactive until needed.
		_servantMakeupOpen = Instantiate(Resources.Load<ServantMakeupOpen>("prefab/animation/MakeupOpen_eff01"));
		_servantMakeupOpen.transform.parent = transform.parent;
		_servantMakeupOpen.transform.localPosition = transform.localPosition;
		_servantMakeupOpen.gameObject.SetActive(false);
	}

	private void MakeServantMakeupPlayer()
	{
		if (_servantMakeupPlayer != null)
		{
			return;
		}

		_servantMakeupPlayer = Instantiate(Resources.Load<ServantMakeupPlayer>("prefab/animation/ServantMakeupPlayer"));
		_servantMakeupPlayer.transform.parent = transform.parent;
		_servantMakeupPlayer.transform.localPosition = transform.localPosition;
		// When the makeup player hides, control returns through MakeupHideDelegate to this
		// player's hide delegate.
		_servantMakeupPlayer.SetHideDelegate(MakeupHideDelegate);
		_servantMakeupPlayer.gameObject.SetActive(false);
	}
	#endregion

	//외부 Move함수에서 종료된 후 출력해야 할 함수 델리게이트 받기
	public void SetHideDelegate(Action hideDelegate)
    {
		_hideDelgate = hideDelegate;
    }

	#region public function
	public void Play(long uidBaseServant, int idSubServant, int fusionCount, int makeupCount)
	{
		Init();

		_uidBaseServant = uidBaseServant;
		_fusionCount = fusionCount;
		_makeupCount = makeupCount;
		int baseServantID = 0;

		if (LSHandler.Inst.servants.ContainsKey(uidBaseServant) == true)
		{
			baseServantID = LSHandler.Inst.servants[uidBaseServant].idServant;
		}
		//합성소스로 사용한 서번트가 뛰어난 서번트일 경우 코드 추가
		if (_makeupCount > 0)
        {
			// Example: id 1023 with makeupCount 2 gives 3-2=1, which is not negative, so the 1021
			// card image is loaded; if the last digit is smaller than makeupCount, the id is left
			// unchanged.
			if((baseServantID % 10) - _makeupCount >= 0)
            {
				baseServantID -= _makeupCount;
			}

		}

		// Textures load asynchronously; Init cleared both images so a previous pair is not shown
		// meanwhile.
		ResourceManager.Inst.LoadTexture(DatatableManager.GetServantImageNameByID(baseServantID, ServantImageType.Card), (Texture texture) =>
		{
			_baseCardImageView.image = texture;
		});

		ResourceManager.Inst.LoadTexture(DatatableManager.GetServantImageNameByID(idSubServant, ServantImageType.Card), (Texture texture) =>
		{
			_subCardImageView.image = texture;
		});

		SoundManager.Inst.PlayEffect(SoundEffect.N_SERVANT_FUSION);

		StartCoroutine(PlayFusionAnimation());
	}

	public void Skip()
	{
		// While this object is active, Skip acts like a tap; otherwise it forwards to the makeup
		// player if one exists.
		if (gameObject.activeInHierarchy == true)
		{
			TapBlockUpView(null);
		}
		else
		{
			if (_servantMakeupPlayer != null)
			{
				_servantMakeupPlayer.Skip();
			}
		}
	}

	private void Hide()
	{
		// With no makeup and no hide delegate set, nothing happens and the object stays active.
		if (_makeupCount > 0)
		{
			StartCoroutine(PlayMakeupOpeningAnimation());
		}
		else if (_hideDelgate != null)
		{
			_hideDelgate();

			gameObject.SetActive(false);
		}
	}
	#endregion

	private void Init()
	{
		_isPlaying = PlayState.None;

		_baseCardImageView.image = null;
		_subCardImageView.image = null;

		gameObject.SetActive(true);
		_servantFusionResultView.Hide();
	}

	#region private corutine function
	private IEnumerator PlayFusionAnimation()
	{
		_isPlaying = PlayState.Fusion;
		// Waits one frame after activation before starting the clip.
		yield return null;

		ChangeSpeedFusion(1f);
		_servantFusionAnimation.Play(ServantFusionAnimationClipName);
		while (_servantFusionAnimation.isPlaying == true)
		{
			yield return null;
		}

		_isPlaying = PlayState.None;
		// Resets to normal speed because a tap may have set it to 5.
		ChangeSpeedFusion(1f);
	}
	private IEnumerator PlayMakeupOpeningAnimation()
	{
		_isPlaying = PlayState.MakeupOpening;

		MakeServantMakeupOpen();
		yield return null;

		ChangeSpeedMakeupOpen(1f);
		_servantMakeupOpen.Play();
		while (_servantMakeupOpen.isPlaying == true)
		{
			yield return null;
		}

		_servantMakeupOpen.gameObject.SetActive(false);
		// Deactivating this object stops its coroutines at the next yield, but no yield follows,
		// so the makeup player is still started in this frame.
		gameObject.SetActive(false);

		MakeServantMakeupPlayer();
		_servantMakeupPlayer.Play(_uidBaseServant, _makeupCount);

		_isPlaying = PlayState.None;
		ChangeSpeedMakeupOpen(1f);
	}
	#endregion

	#region animation play speed control
	private void ChangeSpeedFusion(float speed)
	{
		_servantFusionAnimation[ServantFusionAnimationClipName].speed = speed;

		// Passing true also includes inactive particle systems, so the speed applies to them too.
		ParticleSystem[] particles = _servantFusionAnimation.transform.GetComponentsInChildren<ParticleSystem>(true);
		for (int i = 0; i < particles.Length; ++i)
		{
			particles[i].playbackSpeed = speed;
		}
	}
	private void ChangeSpeedMakeupOpen(float speed)
	{
		ParticleSystem[] particles = _servantMakeupOpen.transform.GetComponentsInChildren<ParticleSystem>(true);
		for (int i = 0; i < particles.Length; ++i)
		{
			particles[i].playbackSpeed = speed;
		}
	}
	#endregion

	#region UIEvents
	private void TapBlockUpView(UITapGestureRecognizer tapGestureRecognizer)
	{
		switch (_isPlaying)
		{
			// A tap hides the player only after the current stage has finished.
			case PlayState.None:
				Hide();
				break;
			case PlayState.Fusion:
				ChangeSpeedFusion(5f);
				break;
			case PlayState.MakeupOpening:
				ChangeSpeedMakeupOpen(5f);
				break;
		}
	}
	#endregion

    #region delegate function

    private void MakeupHideDelegate()
	{
		if (_hideDelgate != null)
		{
			_hideDelgate();
		}
	}
	#endregion

	#region FireEvent
	private void FireEvent(SSAnimationEventer.EventType eventType)
	{
		switch (eventType)
		{
			case SSAnimationEventer.EventType.Fusion_Show_Result:
				ShowResult();
				break;
		}
	}

	private void ShowResult()
	{
		_servantFusionResultView.Show(_uidBaseServant, _fusionCount);
	}
	#endregion
}
