/*
 * Extension helpers that pick and order battle cards as targets. They cover 2D distances, the
 * opposing card facing a given slot, and in-place sorts by distance, x or y position, HP, HP rate
 * and luck. Filters append every card that matches one value exactly. Sorting and then filtering
 * on the first card's value collects every card tied with it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public static class TargetListHelper
{
	/// <summary>
	/// Positions are converted to Vector2, so z is ignored.
	/// </summary>
	public static float DistanceTo(this PVPCardForBattle _me, PVPCardForBattle _target)
	{
		return Vector2.Distance(_me.m_Trans.position, _target.m_Trans.position);
	}

	public static float DistanceTo(this Vector2 _me, PVPCardForBattle _target)
	{
		return Vector2.Distance(_me, _target.m_Trans.position);
	}
	
	public static float DistanceTo(this PVPCardForBattle _me, Vector2 _target)
	{
		return Vector2.Distance(_me.m_Trans.position, _target);
	}

	public static PVPCardForBattle FaceTarget(this PVPCardForBattle _me, List<PVPCardForBattle> EnemyList, bool bFront) 
	{
		// Slots 0 to 5 are mirrored across columns: 0 and 3 face 2 or 5, 1 and 4 face 1 or 4, 2
		// and 5 face 0 or 3. bFront chooses the lower index, so slot 3 with bFront true faces slot
		// 2.
		int faceIndex = -1;
		switch (_me.PosIndex)
		{
		case 0:
		case 3:
			faceIndex = bFront ? 2 : 5;
			break;
		case 1:
		case 4:
			faceIndex = bFront ? 1 : 4;
			break;
		case 2:
		case 5:
			faceIndex = bFront ? 0 : 3;
			break;
		}
		
		// Any other PosIndex leaves faceIndex at -1, and Find gives the default value when no
		// enemy holds the slot.
		PVPCardForBattle TargetCard = EnemyList.Find(delegate(PVPCardForBattle card)
		                                    {
			return card.PosIndex == faceIndex;
		});
		
		return TargetCard;
	}

	public static void SortDistanceNear(this List<PVPCardForBattle> _me, PVPCardForBattle _target)
	{
		// The target's position is read once before sorting; if the target is in the list, it
		// sorts first at distance 0.
		Vector2 pos = _target.m_Trans.position;
		_me.Sort(delegate(PVPCardForBattle left,PVPCardForBattle right)
		{
			float leftDist = DistanceTo(left,pos);
			float rightDist = DistanceTo(right,pos);
			if(leftDist < rightDist)
			{
				return -1;
			}
			else if(leftDist > rightDist)
			{
				return 1;
			}
			return 0;
		});
	}

	public static void SortDistanceFar(this List<PVPCardForBattle> _me, PVPCardForBattle _target)
	{
		// Uses the same captured position, ordered farthest first.
		Vector2 pos = _target.m_Trans.position;
		_me.Sort(delegate(PVPCardForBattle left,PVPCardForBattle right)
		         {
			float leftDist = DistanceTo(left,pos);
			float rightDist = DistanceTo(right,pos);
			if(leftDist > rightDist)
			{
				return -1;
			}
			else if(leftDist < rightDist)
			{
				return 1;
			}
			return 0;
		});
	}

	public static void SortXPosLow(this List<PVPCardForBattle> _me)
	{
		_me.Sort(delegate(PVPCardForBattle left,PVPCardForBattle right)
		         {
			// Ascending by x; ties keep no guaranteed order because List.Sort is unstable.
			if(left.m_Trans.position.x < right.m_Trans.position.x)
			{
				return -1;
			}
			else if(left.m_Trans.position.x > right.m_Trans.position.x)
			{
				return 1;
			}
			return 0;
		});
	}

	public static void SortXPosHigh(this List<PVPCardForBattle> _me)
	{
		_me.Sort(delegate(PVPCardForBattle left,PVPCardForBattle right)
		         {
			if(left.m_Trans.position.x > right.m_Trans.position.x)
			{
				return -1;
			}
			else if(left.m_Trans.position.x < right.m_Trans.position.x)
			{
				return 1;
			}
			return 0;
		});
	}

	public static void SortYPosHigh(this List<PVPCardForBattle> _me)
	{
		_me.Sort(delegate(PVPCardForBattle left,PVPCardForBattle right)
		         {
			if(left.m_Trans.position.y > right.m_Trans.position.y)
			{
				return -1;
			}
			else if(left.m_Trans.position.y < right.m_Trans.position.y)
			{
				return 1;
			}
			return 0;
		});
	}

	public static void SortYPosLow(this List<PVPCardForBattle> _me)
	{
		_me.Sort(delegate(PVPCardForBattle left,PVPCardForBattle right)
		         {
			if(left.m_Trans.position.y < right.m_Trans.position.y)
			{
				return -1;
			}
			else if(left.m_Trans.position.y > right.m_Trans.position.y)
			{
				return 1;
			}
			return 0;
		});
	}

	public static void SortHPLow(this List<PVPCardForBattle> _me)
	{
		_me.Sort(delegate(PVPCardForBattle left,PVPCardForBattle right)
		         {
			if(left.CurrentHP < right.CurrentHP)
			{
				return -1;
			}
			else if(left.CurrentHP > right.CurrentHP)
			{
				return 1;
			}
			return 0;
		});
	}

	public static void SortHPHigh(this List<PVPCardForBattle> _me)
	{
		_me.Sort(delegate(PVPCardForBattle left,PVPCardForBattle right)
		         {
			if(left.CurrentHP > right.CurrentHP)
			{
				return -1;
			}
			else if(left.CurrentHP < right.CurrentHP)
			{
				return 1;
			}
			return 0;
		});
	}

	public static void SortHPRateLow(this List<PVPCardForBattle> _me)
	{
		_me.Sort(delegate(PVPCardForBattle left,PVPCardForBattle right)
		         {
			if(left.HP_Rate < right.HP_Rate)
			{
				return -1;
			}
			else if(left.HP_Rate > right.HP_Rate)
			{
				return 1;
			}
			return 0;
		});
	}

	public static void SortHPRateHigh(this List<PVPCardForBattle> _me)
	{
		_me.Sort(delegate(PVPCardForBattle left,PVPCardForBattle right)
		         {
			if(left.HP_Rate > right.HP_Rate)
			{
				return -1;
			}
			else if(left.HP_Rate < right.HP_Rate)
			{
				return 1;
			}
			return 0;
		});
	}

	public static void SortLuckyLow(this List<PVPCardForBattle> _me)
	{
		_me.Sort(delegate(PVPCardForBattle left,PVPCardForBattle right)
		         {
			// Ascending counterpart of SortLuckyHigh; cards with equal luck keep no guaranteed
			// order.
			if(left.Actor.Luk < right.Actor.Luk)
			{
				return -1;
			}
			else if(left.Actor.Luk > right.Actor.Luk)
			{
				return 1;
			}
			return 0;
		});
	}

	public static void SortLuckyHigh(this List<PVPCardForBattle> _me)
	{
		_me.Sort(delegate(PVPCardForBattle left,PVPCardForBattle right)
		         {
			if(left.Actor.Luk > right.Actor.Luk)
			{
				return -1;
			}
			else if(left.Actor.Luk < right.Actor.Luk)
			{
				return 1;
			}
			return 0;
		});
	}

	public static void GetSameCampList(this List<PVPCardForBattle> _me, bool isEnemy, ref List<PVPCardForBattle> outList)
	{
		// Matches are appended and outList is not cleared, so the caller must allocate it, and any
		// earlier items stay in it.
		for (int i = 0; i < _me.Count; ++i)
		{
			if (_me[i].isEnemy == isEnemy)
				outList.Add(_me[i]);
		}
	}

	public static void GetSameElapseTime(this List<PVPCardForBattle> _me, float time, ref List<PVPCardForBattle> outList)
	{
		for (int i = 0; i < _me.Count; ++i)
		{
			// Exact float equality, so only a time read from one of these cards, or an identical
			// value, matches.
			if (_me[i].CurrentElapseTime == time)
				outList.Add(_me[i]);
		}
	}

	public static void GetSameDistanceList(this List<PVPCardForBattle> _me, Transform targetTrans, float _Distance, ref List<PVPCardForBattle> outList)
	{
		for (int i = 0; i < _me.Count; ++i)
		{
			// The distance is recomputed per card and compared exactly. It matches only when
			// _Distance came from the same DistanceTo computation, e.g. the first card after
			// SortDistanceNear.
			if (_me[i].DistanceTo((Vector2)targetTrans.position) == _Distance)
				outList.Add(_me[i]);
		}
	}

	public static void GetSameHPRateList(this List<PVPCardForBattle> _me, float _HpRate, ref List<PVPCardForBattle> outList)
	{
		for (int i = 0; i < _me.Count; ++i)
		{
			// HP_Rate is compared with exact float equality as well.
			if (_me[i].HP_Rate == _HpRate)
				outList.Add(_me[i]);
		}
	}

	public static void GetSameHPList(this List<PVPCardForBattle> _me, int _HP, ref List<PVPCardForBattle> outList)
	{
		for (int i = 0; i < _me.Count; ++i)
		{
			if (_me[i].CurrentHP == _HP)
				outList.Add(_me[i]);
		}
	}

	public static void GetSameLuckyList(this List<PVPCardForBattle> _me, int Lucky, ref List<PVPCardForBattle> outList)
	{
		for (int i = 0; i < _me.Count; ++i)
		{
			// Compared with ==, so only cards whose luck equals Lucky are appended.
			if (_me[i].Actor.Luk == Lucky)
				outList.Add(_me[i]);
		}
	}
}
