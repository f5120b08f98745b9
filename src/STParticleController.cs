/*
 * Plays a particle effect by re-activating its GameObject, times it against the root system's
 * duration scaled by a playback speed, then fires a one-shot end callback and, by default,
 * deactivates itself.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class STParticleController : MonoBehaviour
{
	public bool isPlaying
	{
		get
		{
			return gameObject.activeSelf;
		}
	}

	[SerializeField]
	private ParticleSystem _thisParticle;

	[SerializeField]
	private bool _isInitHide;

	[SerializeField]
	private bool _isAutoHide = true;

	private Action _endShowDelegate;

	private float _speed = 1.0f;

	private List<ParticleSystem> _allParticles;
	private float _particleDuration;
	private float _runTime;

	void Awake()
	{
		if (_isInitHide)
		{
			gameObject.SetActive(false);
		}
	}

	public void Update()
	{
		// The end callback is cleared after it runs, so without auto-hide later frames call it no
		// more.
		if (_runTime > _particleDuration)
		{
			CallEndShowDelegate();
			if (_isAutoHide)
			{
				Stop();
			}
		}
		else
		{
			// Time scales with _speed: a 2-second effect at speed 2 ends after about 1 second.
			_runTime += Time.deltaTime * _speed;
		}
	}

	public void SetSpeed(float speed)
	{
		_speed = speed;
		// Children are gathered once, inactive ones included; systems added later won't get the
		// speed.
		if (_allParticles == null)
		{
			_allParticles = new List<ParticleSystem>();
			_allParticles.AddRange(GetComponentsInChildren<ParticleSystem>(true));
		}

		for (int i = 0; i < _allParticles.Count; i++)
		{
			_allParticles[i].playbackSpeed = _speed;
		}
	}

	public void Play(Action endShowDelegate = null, Action ShowDelegate = null)
	{
		// Turning the object off and on restarts it even if it was already playing.
		gameObject.SetActive(false);
		gameObject.SetActive(true);
		if (ShowDelegate != null)
		{
			ShowDelegate();
		}

		_particleDuration = GetParticleTime();
		_runTime = 0f;
		_endShowDelegate = endShowDelegate;
	}

	public void Stop()
	{
		gameObject.SetActive(false);
	}

	private void CallEndShowDelegate()
	{
		if (_endShowDelegate != null)
		{
			_endShowDelegate();
		}
		_endShowDelegate = null;
	}

	private float GetParticleTime()
	{
		// Only the root system's duration counts, so longer child systems may be cut off by
		// auto-hide.
		return _thisParticle.duration;
	}
}
