using UnityEngine;

/// <summary>
/// The places of one team's cards on the PVP field, by position index.
/// </summary>
public class TeamPositions : MonoBehaviour
{
	[SerializeField]
	Transform[] m_Positions;

	public Transform GetTransform(int posIndex)
	{
		return m_Positions[posIndex];
	}
}
