using UnityEngine;

/// <summary>
/// A screen-wide cover behind the alter-sidian popups: while Block is on it takes every touch, so
/// the screen under the popup cannot be used.
/// </summary>
public class TouchBlockForPopUp : MonoSingle<TouchBlockForPopUp>
{
	[SerializeField]
	GameObject m_BlockObject;

	public bool Block
	{
		get { return m_BlockObject.activeSelf; }
		set { m_BlockObject.SetActive(value); }
	}
}
