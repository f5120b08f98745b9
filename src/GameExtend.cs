/*
 * Extension methods over game data tables and battle collections. They cover free-servant cooldown
 * checks against stored receive times, lookups in shop and push tables, totals and filters over
 * PVP actor lists, random picks through pooled lists, reward emptiness checks, and sibling
 * ordering of placed lobby characters. Both cooldown methods build the same per-group flag key and
 * read clientTime, so they measure the same elapsed time. The class has no fields of its own.
 */
using System;
using System.Collections.Generic;
using AL;
using UnityEngine;

public static class GameExtend
{
    #region _Datatable 확장 메서드
    /// <summary>
    /// Any nonzero IsFree marks the entry as free.
    /// </summary>
    public static bool IsFreeServant(this _Datatable.ServantShop _this)
    {
        return (_this.IsFree != 0) ? true : false;
    }

    public static bool IsEnableBuyFree(this _Datatable.ServantShop _this)
    {
        if (_this.IsFreeServant())
        {
            // The key depends only on the group, so every free entry in one group shares a single
            // cooldown timestamp.
            string textKey = LSUIHandler.Inst.StringBuilderAppendFormat("shopServantFree_{0}", _this.Group);
            long prev = 0;
            LSHandler.Flag prevFreeServantReceiveTime;
            // With no stored flag, prev stays 0, so the elapsed time equals the whole client time
            // and the cooldown counts as long passed.
            if (LSHandler.Inst.flags.TryGetValue(textKey, out prevFreeServantReceiveTime))
                prev = LSHandler.Inst.ToClientTime(prevFreeServantReceiveTime.iValue);

            long diff = LSHandler.Inst.clientTime - prev;
            // Hours to milliseconds: a FreeCooldownHour of 4 gives 4 × 3600 × 1000 = 14,400,000
            // ms.
            double self_item_cooltime_millis = (_this.FreeCooldownHour * 60d * 60d * 1000d);

            // The comparison is strict, so at exactly the cooldown length the free buy is not yet
            // enabled.
            if (diff > (long)self_item_cooltime_millis)
            {
                return true;
            }
        }

        return false;
    }

    public static long GetRemainFreeRemainMillis(this _Datatable.ServantShop _this)
    {
        if (_this.IsFreeServant())
        {
            string textKey = LSUIHandler.Inst.StringBuilderAppendFormat("shopServantFree_{0}", _this.Group);
            long prev = 0;
            LSHandler.Flag prevFreeServantReceiveTime;
            if (LSHandler.Inst.flags.TryGetValue(textKey, out prevFreeServantReceiveTime))
                prev = LSHandler.Inst.ToClientTime(prevFreeServantReceiveTime.iValue);

            long diff = LSHandler.Inst.clientTime - prev;
            double self_item_cooltime_millis = (_this.FreeCooldownHour * 60d * 60d * 1000d);
            // Goes negative once the cooldown has passed: a 4-hour cooldown with 5 hours elapsed
            // returns -3,600,000.
            return (long)self_item_cooltime_millis - diff;
        }

        // -1 marks an entry that is not free.
        return -1;
    }

    public static _Datatable.ServantShop GetFreeServantByGroupID(this Dictionary<int, _Datatable.ServantShop> _Dt, int _GroupID)
    {
        // Returns the first match in dictionary enumeration order, or null when none matches.
        var itor = _Dt.Values.GetEnumerator();
        while (itor.MoveNext())
        {
            if (itor.Current.IsFreeServant() == true && itor.Current.Group == _GroupID)
            {
                return itor.Current;
            }
        }
        return null;
    }

    public static List<_Datatable.ServantShop> GetCurrentFreeServants(this Dictionary<int, _Datatable.ServantShop> _Dt)
    {
        List<_Datatable.ServantShop> result = new List<_Datatable.ServantShop>();

        var itor = _Dt.Values.GetEnumerator();
        while (itor.MoveNext())
        {
            _Datatable.ServantShop r = itor.Current;

            if (!r.IsFreeServant())
                continue;
            
            // Event entries are added only when IsServantShopSchedule reports a schedule for their
            // ID; free entries that are not events are always added.
            if(itor.Current.IsEvent == 1) //이벤트에 속하는지 먼저 체크하고
            {
                if (LSHandler.Inst.IsServantShopSchedule(itor.Current.ID)) // 디비에 이벤트 스케쥴이 있는지 체크하고
                {
                    result.Add(itor.Current); // 만족하면 추가.
                }
            }
            else   //이벤트가 아니라면
            {
                result.Add(itor.Current);
            }
        }
        return result;
    }
    #endregion

    #region SmartPushTable 확장 메서드
    /// <summary>
    /// Returns the first entry with the given CheckType in enumeration order, or null.
    /// </summary>
    public static _Datatable.SmartPush FindByCheckType(this Dictionary<int, _Datatable.SmartPush> _Dt, int _CheckType)
    {
        var itor = _Dt.Values.GetEnumerator();
        while (itor.MoveNext())
        {
            if (itor.Current.CheckType == _CheckType)
            {
                return itor.Current;
            }
        }
        return null;
    }
    #endregion

    #region 서번트 슬롯 확장
    /// <summary>
    /// Gathers every shop item whose Item_ID is in the given list and whose slot bounds fit the
    /// user's current servant slot count, then returns the first of them or null.
    /// </summary>
    public static _Datatable.ItemShop FindExpandServantSlotItemShop(this List<int> servantSlotExpandItems)
    {
        List<_Datatable.ItemShop> list = new List<_Datatable.ItemShop>();
        foreach (var kv in Datatable.Inst.dtItemShop)
        {
            if (servantSlotExpandItems.Contains(kv.Value.Item_ID) && kv.Value.ServerntSlotCheckOK())
            {
                list.Add(kv.Value);
            }
        }

        if (list.Count > 0)
            return list[0];

        return null;
    }

    public static bool ServerntSlotCheckOK(this _Datatable.ItemShop _item)
    {
        // Both bounds are inclusive: with bounds 10 and 20, slot counts 10 through 20 qualify.
        if (_item.SaleCond_OverServantSlot <= LSHandler.Inst.user.iServantSlot && _item.SaleCond_UnderServantSlot >= LSHandler.Inst.user.iServantSlot)
            return true;
        return false;
    }
    #endregion

    /// <summary>
    /// A null instance counts as not running.
    /// </summary>
    public static bool IsRunning(this GameShakeInstance _me)
    {
        return _me != null && _me.CurrentState != GameShakeState.Inactive;
    }

    /// <summary>
    /// Null entries add nothing, and an empty list gives 0; HP, ATK and DEF below sum the same way.
    /// </summary>
    public static int BP(this List<PVPActor> _me)
    {
        int compare = 0;
        for( int i = 0; i < _me.Count; ++i)
        {
            if (_me[i] != null)
            {
                compare += _me[i].BP;
            }
        }
        return compare;
    }

    public static int HP(this List<PVPActor> _me)
    {
        int val = 0;
        for (int i = 0; i < _me.Count; ++i)
        {
            if (_me[i] != null)
            {
                val += _me[i].HP;
            }
        }
        return val;
    }

    /// <summary>
    /// Each actor contributes its magic plus physical attack; DEF below does the same for defense.
    /// </summary>
    public static int ATK(this List<PVPActor> _me)
    {
        int val = 0;
        for (int i = 0; i < _me.Count; ++i)
        {
            if (_me[i] != null)
            {
                val += _me[i].Mg_Atk + _me[i].Ph_Atk;
            }
        }
        return val;
    }

    public static int DEF( this List<PVPActor> _me)
    {
        int val = 0;
        for (int i = 0; i < _me.Count; ++i)
        {
            if (_me[i] != null)
            {
                val += _me[i].Mg_Def + _me[i].Ph_Def;
            }
        }
        return val;
    }


    /// <summary>
    /// Copies the non-null entries into a pooled list, picks one with Random.Range(0, count), whose
    /// upper bound is exclusive, and returns the list to the pool. Returns null when there is no
    /// non-null entry.
    /// </summary>
    public static T GetRandom<T>( this List<T> _me ) where T : class
    {
        T getObj = null;
        var list = ListPool<T>.Get();
        for ( int i = 0; i < _me.Count; ++i)
        {
            if (_me[i] != null)
                list.Add(_me[i]);
        }
        if ( list.Count > 0)
        {
            getObj = list[ UnityEngine.Random.Range( 0, list.Count ) ];
        }
        ListPool<T>.Release(list);
        return getObj;
    }

    /// <summary>
    /// For value types every element is a candidate; an empty list leaves outVal at its default and
    /// returns false.
    /// </summary>
    public static bool GetRandom<T>( this List<T> _me, out T outVal ) where T : struct
    {
        outVal = new T();
        var list = ListPool<T>.Get();
        for (int i = 0; i < _me.Count; ++i)
        {
            list.Add(_me[i]);
        }
        if (list.Count > 0)
        {
            outVal = list[UnityEngine.Random.Range(0, list.Count)];
        }
        ListPool<T>.Release(list);

        if ( _me.Count > 0)
        {
            return true;
        }

        return false;
    }

    // 글로벌 데이터 넣는 과정 ( 클래스 )
    public static void SetPVPMainData(this List<LSHandler.PVPNetElement> _me, LSHandler.PVPRefereceData refPVPData)
    {
        // Passes the same reference data to each non-null element's Init.
        for (int i = 0; i < _me.Count; ++i)
        {
            if (_me[i] != null)
            {
                _me[i].Init(refPVPData);
            }
        }
    }
    // 글로벌 데이터 넣는 과정  ( NetDic )
    public static void SetPVPMainData<T1,T2>(this NetDictionary<T1,T2> _me, LSHandler.PVPRefereceData refPVPData) where  T2 : LSHandler.PVPNetElement
    {
        foreach(var val in _me.Values)
        {
            if (val != null)
            {
                val.Init(refPVPData);
            }
        }
    }

    /// <summary>
    /// Adds actors with AP strictly above ap to outList without clearing it, so entries the caller
    /// already holds stay.
    /// </summary>
    public static void GetList_GreaterAP(this List<PVPActor> _me, int ap, ref List<PVPActor> outList)
    {
        for (int i = 0; i < _me.Count; ++i)
        {
            if (_me[i] != null)
            {
                if (_me[i].AP > ap)
                {
                    outList.Add(_me[i]);
                }
            }
        }
    }

    /// <summary>
    /// Strictly below ap, so an actor with exactly ap ends up in neither this list nor the
    /// greater-AP list.
    /// </summary>
    public static void GetList_LessAP(this List<PVPActor> _me, int ap, ref List<PVPActor> outList)
    {
        for (int i = 0; i < _me.Count; ++i)
        {
            if (_me[i] != null)
            {
                if (_me[i].AP < ap)
                {
                    outList.Add(_me[i]);
                }   
            }
        }
    }

    /// <summary>
    /// Every listed ID must be present with AP above 0; one missing or zero-AP actor makes the
    /// whole set unable to battle. An empty ID list is logged as an error and returns false.
    /// </summary>
    public static bool IsBattleEnableActors(this NetDictionary<int, PVPActor> _me, List<int> sidians )
    {
        if ( sidians.Count == 0 )
        {
            Debug.LogError("IsBattleEnableActors : sidians is 0");
            return false;
        }
        for ( int i = 0; i < sidians.Count; ++i)
        {
            PVPActor actor;
            if ( _me.TryGetValue( sidians[i], out actor ) == false )
            {
                return false;
            }
            if ( actor.AP <= 0 )
            {
                return false;
            }
        }
        return true;
    }

    public static bool IsEmptyReward( this List<LSHandler.Reward> _me )
    {
        // A reward counts as non-empty if it has no values, or if its first value parses to a
        // nonzero int; an unparsable first value reads as 0. The method returns true only when
        // every reward is empty, which includes an empty list.
        for (int i = 0; i < _me.Count; ++i)
        {
            if (_me[i].values.Count > 0)
            {
                int val = 0;
                int.TryParse(_me[i].values[0], out val);
                if (val != 0)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        return true;
    }

    public static void RemoveEmptyReward(this Dictionary<int, List<LSHandler.Reward>> _me)
    {
        // Keys are copied first because removing from a Dictionary while enumerating its own key
        // collection throws.
        var list = new List<int>( _me.Keys );

        foreach( var val in list)
        {
            if ( IsEmptyReward(_me[val]) )
            {
                _me.Remove(val);
            }
        }
    }

    public static List<long> GetUIDList(this List<AlterSidianClassSlot> _me)
    {
        List<long> list = new List<long>();
        for ( int i = 0; i < _me.Count; ++i)
        {
            // Keeps list order, so entry i of the result belongs to slot i.
            list.Add(_me[i].PvpClass.uidAlterSidianClass);
        }
        return list;
    }

    public static void GetPlacedUIList(this List<Pvp_LobbyCharacterInfo> _me, ref List<Pvp_LobbyCharacterInfo> outList)
    {
        for (int i = 0; i < _me.Count; ++i)
        {
            // -1 marks a character that has not been placed.
            if (_me[i].m_PlaceIndex != -1)
            {
                outList.Add(_me[i]);
            }
        }
    }

    public static void SortByPlaceIndex(this List<Pvp_LobbyCharacterInfo> _me)
    {
        _me.Sort((left, right) =>
        {
            // Unplaced (-1) entries sort after all placed ones, and placed ones sort ascending:
            // indices 2, 0, -1, 1 become 0, 1, 2, -1.
            if (left.m_PlaceIndex == right.m_PlaceIndex) { return 0; }
            if (left.m_PlaceIndex == -1) { return 1; }
            if (right.m_PlaceIndex == -1) { return -1; }

            if (left.m_PlaceIndex < right.m_PlaceIndex) { return -1; }
            if (left.m_PlaceIndex > right.m_PlaceIndex) { return 1; }
            return 0;
        });
    }

    public static void SetAsFirstSibling_By_PlaceIndex(this List<Pvp_LobbyCharacterInfo> _me)
    {
        List<Pvp_LobbyCharacterInfo> PlacedList = ListPool<Pvp_LobbyCharacterInfo>.Get();
        _me.GetPlacedUIList(ref PlacedList);

        if ( PlacedList.Count > 0)
        {
            PlacedList.SortByPlaceIndex();
            // Going from the highest index down and moving each entry to first sibling leaves the
            // lowest place index first. Unplaced characters are not moved, so they end up after
            // all placed ones in their earlier relative order.
            for (int i = PlacedList.Count - 1; 0 <= i; --i)
            {
                PlacedList[i].transform.SetAsFirstSibling();
            }
        }
        ListPoolHelper.ReleasePoolList<Pvp_LobbyCharacterInfo>(PlacedList);
    }
}
