using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shakes the object it sits on: each frame it sums the offsets of its running shakes and adds
/// them to the local position and rotation, taking back the previous frame's offset so that other
/// movement of the object is kept. Shakes that have faded out are dropped.
/// </summary>
public class GameShaker : MonoBehaviour
{
	private static readonly Vector3 DefaultPositionInfluence = new Vector3(0.15f, 0.15f, 0.15f);
	private static readonly Vector3 DefaultRotationInfluence = Vector3.one;

	private readonly List<GameShakeInstance> _shakeInstances = new List<GameShakeInstance>();
	private Vector3 _positionAdd = Vector3.zero;
	private Vector3 _rotationAdd = Vector3.zero;

	public GameShakeInstance ShakeOnce(float magnitude, float roughness, float fadeInTime, float fadeOutTime)
	{
		return ShakeOnce(magnitude, roughness, fadeInTime, fadeOutTime, DefaultPositionInfluence, DefaultRotationInfluence);
	}

	public GameShakeInstance ShakeOnce(float magnitude, float roughness, float fadeInTime, float fadeOutTime, Vector3 positionInfluence, Vector3 rotationInfluence)
	{
		GameShakeInstance shake = new GameShakeInstance(magnitude, roughness, fadeInTime, fadeOutTime, positionInfluence, rotationInfluence);
		_shakeInstances.Add(shake);
		return shake;
	}

	void Update()
	{
		Vector3 positionAdd = Vector3.zero;
		Vector3 rotationAdd = Vector3.zero;

		for (int i = _shakeInstances.Count - 1; i >= 0; i--)
		{
			GameShakeInstance shake = _shakeInstances[i];
			if (shake.CurrentState == GameShakeState.Inactive)
			{
				_shakeInstances.RemoveAt(i);
				continue;
			}

			Vector3 amount = shake.UpdateShake(Time.deltaTime);
			positionAdd += Vector3.Scale(amount, shake.PositionInfluence);
			rotationAdd += Vector3.Scale(amount, shake.RotationInfluence);
		}

		transform.localPosition += positionAdd - _positionAdd;
		transform.localEulerAngles += rotationAdd - _rotationAdd;
		_positionAdd = positionAdd;
		_rotationAdd = rotationAdd;
	}
}
