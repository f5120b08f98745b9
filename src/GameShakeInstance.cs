using UnityEngine;

/// <summary>
/// One shake of a GameShaker. It fades in over its fade-in time, then fades out over its fade-out
/// time; with no fade-out time it holds until StartFadeOut. It is Inactive once faded out.
/// </summary>
public class GameShakeInstance
{
	public readonly Vector3 PositionInfluence;
	public readonly Vector3 RotationInfluence;

	private readonly float _magnitude;
	private readonly float _roughness;
	private readonly float _fadeInDuration;
	private float _fadeOutDuration;
	private float _currentFadeTime;
	private bool _sustain;
	private float _tick;

	public GameShakeInstance(float magnitude, float roughness, float fadeInTime, float fadeOutTime, Vector3 positionInfluence, Vector3 rotationInfluence)
	{
		_magnitude = magnitude;
		_roughness = roughness;
		_fadeInDuration = fadeInTime;
		_fadeOutDuration = fadeOutTime;
		PositionInfluence = positionInfluence;
		RotationInfluence = rotationInfluence;

		// Without a fade-in the shake starts at full strength and begins to fade out at once.
		_sustain = fadeInTime > 0f;
		_currentFadeTime = _sustain ? 0f : 1f;
	}

	public GameShakeState CurrentState
	{
		get
		{
			if (_sustain && _currentFadeTime < 1f)
				return GameShakeState.FadingIn;
			if (!_sustain && _currentFadeTime > 0f)
				return GameShakeState.FadingOut;
			if (_sustain)
				return GameShakeState.Sustained;
			return GameShakeState.Inactive;
		}
	}

	public void StartFadeOut(float fadeOutTime)
	{
		_fadeOutDuration = fadeOutTime;
		_sustain = false;
		if (fadeOutTime <= 0f)
			_currentFadeTime = 0f;
	}

	/// <summary>
	/// Moves the shake on by deltaTime and returns this frame's offset: each axis swings within
	/// plus or minus the magnitude, faster with more roughness, scaled by the fade.
	/// </summary>
	public Vector3 UpdateShake(float deltaTime)
	{
		_tick += deltaTime * _roughness;
		Vector3 amount = new Vector3(Mathf.Sin(_tick * 1.3f), Mathf.Sin(_tick * 1.7f + 1f), Mathf.Sin(_tick * 2.3f + 2f));

		if (_sustain)
		{
			if (_currentFadeTime < 1f)
				_currentFadeTime = Mathf.Min(1f, _currentFadeTime + deltaTime / _fadeInDuration);
			else if (_fadeOutDuration > 0f)
				_sustain = false;
		}
		else
		{
			_currentFadeTime = _fadeOutDuration > 0f ? Mathf.Max(0f, _currentFadeTime - deltaTime / _fadeOutDuration) : 0f;
		}

		return amount * (_magnitude * _currentFadeTime);
	}
}
