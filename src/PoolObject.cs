using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

public interface IPoolObject
{
    void OnReleasePoolObject();
    void OnInitializePoolObject();
}

internal static class PoolObjectContainer<T> where T : IPoolObject, new()
{

    private static readonly ObjectPoolBase<T> s_ListPool = new ObjectPoolBase<T>(null);

    public static T Get()
    {
        T cacheObject = s_ListPool.Get();
        cacheObject.OnInitializePoolObject();
        return cacheObject;
    }
    public static void Release(T toRelease)
    {
        toRelease.OnReleasePoolObject();
        s_ListPool.Release(toRelease);
    }
}

// 리스트 풀 Pool
internal static class ListPool<T>
{
    // Object Pool.
    private static readonly ObjectPoolBase<List<T>> s_ListPool = new ObjectPoolBase<List<T>>(null, l => l.Clear());

    // Get a new List from the pool.
    public static List<T> Get()
    {
        return s_ListPool.Get();
    }
    // Get a new List from the pool.
    public static List<T> Get(IEnumerable<T> collections)
    {
        List<T> arry = Get();

        arry.AddRange(collections);
        return arry;
    }
    // Release the List back to the pool.
    public static void Release(List<T> toRelease)
    {
        s_ListPool.Release(toRelease);
    }
}

public static class ListPoolHelper
{
    /// <summary>
    /// 풀에 리스트 넣기기
    /// </summary>
    /// <typeparam name="T">리스트 타입</typeparam>
    /// <param name="_me">리스트</param>
    public static void ReleasePoolList<T>(this List<T> _me)
    {
        ListPool<T>.Release(_me);
        _me = null;
    }

}
