using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Makes a horizontal ScrollRect stop on one of its items: after a drag it glides to the nearest
/// item once the scroll has slowed down, DoHMoveTargetIndex glides to a given item, and
/// OnMoveEndListItem is told the item it stopped on.
/// </summary>
public class ScrollRectSnap : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	[SerializeField]
	ScrollRect m_ScrollRect;
	[SerializeField]
	float m_MoveTime = 0.3f;
	[SerializeField]
	float m_StopVelocity = 100f;

	public Action<int> OnMoveEndListItem;

	int m_ItemCount;
	int m_TargetIndex;
	bool m_IsTouching;
	bool m_IsTweening;
	bool m_WaitSnap;
	float m_TweenFrom;
	float m_TweenTo;
	float m_TweenElapse;

	public bool IsTouching { get { return m_IsTouching; } }

	public bool IsMoving { get { return m_ScrollRect.velocity.sqrMagnitude > m_StopVelocity * m_StopVelocity; } }

	public bool isTweening { get { return m_IsTweening; } }

	/// <summary>
	/// Shows the item at index (the first one when index is out of range) without gliding.
	/// </summary>
	public void Init(int itemCount, int index)
	{
		m_ItemCount = itemCount;
		m_IsTweening = false;
		m_WaitSnap = false;
		m_ScrollRect.StopMovement();

		m_TargetIndex = Mathf.Clamp(index, 0, Mathf.Max(0, itemCount - 1));
		m_ScrollRect.horizontalNormalizedPosition = IndexToPosition(m_TargetIndex);

		if (OnMoveEndListItem != null)
			OnMoveEndListItem(m_TargetIndex);
	}

	public void DoHMoveTargetIndex(int index)
	{
		m_ScrollRect.StopMovement();
		m_WaitSnap = false;

		m_TargetIndex = Mathf.Clamp(index, 0, Mathf.Max(0, m_ItemCount - 1));
		m_TweenFrom = m_ScrollRect.horizontalNormalizedPosition;
		m_TweenTo = IndexToPosition(m_TargetIndex);
		m_TweenElapse = 0f;
		m_IsTweening = true;
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		m_IsTouching = true;
		m_IsTweening = false;
		m_WaitSnap = false;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		m_IsTouching = false;
		m_WaitSnap = true;
	}

	void Update()
	{
		if (m_IsTweening)
		{
			m_TweenElapse += Time.deltaTime;
			float t = Mathf.Clamp01(m_TweenElapse / m_MoveTime);
			// Eases in and out.
			m_ScrollRect.horizontalNormalizedPosition = Mathf.Lerp(m_TweenFrom, m_TweenTo, t * t * (3f - 2f * t));

			if (t >= 1f)
			{
				m_IsTweening = false;
				if (OnMoveEndListItem != null)
					OnMoveEndListItem(m_TargetIndex);
			}
		}
		else if (m_WaitSnap && !IsMoving)
		{
			DoHMoveTargetIndex(PositionToIndex(m_ScrollRect.horizontalNormalizedPosition));
		}
	}

	float IndexToPosition(int index)
	{
		return m_ItemCount <= 1 ? 0f : (float)index / (m_ItemCount - 1);
	}

	int PositionToIndex(float position)
	{
		return m_ItemCount <= 1 ? 0 : Mathf.RoundToInt(Mathf.Clamp01(position) * (m_ItemCount - 1));
	}
}
