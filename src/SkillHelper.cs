/*
 * Extension helpers over battle cards: the average position, plus in-place descending sorts by
 * luck and by attack elapsed time.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using AL;
using static _Datatable;

public static class SkillHelper
{
	public static Vector3 CenterPos(this List<PVPCardForBattle> _me)
	{
		Vector3 pos = Vector3.zero;
		for(int i=0;i<_me.Count;++i)
		{
			pos += _me[i].m_Trans.position;
		}
		// An empty list divides by a zero count, giving NaN components.
		pos /= _me.Count;
		return pos;
	}

	public static void SortByLuckyHigh(this List<PVPCardForBattle> _me)
	{
		// List.Sort is not stable, so cards with equal values may end up in any order.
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

	public static void SortAttackElapseTimeBigger(this List<PVPCardForBattle> _me)
	{
		_me.Sort(delegate(PVPCardForBattle left,PVPCardForBattle right)
		         {
			if(left.CurrentElapseTime > right.CurrentElapseTime)
			{
				return -1;
			}
			else if(left.CurrentElapseTime < right.CurrentElapseTime)
			{
				return 1;
			}
			return 0;
		});
	}
}
