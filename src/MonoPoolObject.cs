/*
 * Base class for pooled components: release deactivates the object, initialization reactivates it
 * and detaches it from the pool root, and the static helpers forward to the MonoPoolFactory
 * singleton.
 */
using UnityEngine;

public class MonoPoolObject : MonoTransObject, IPoolObject
{
    public virtual void OnReleasePoolObject()
    {
        gameObject.SetActive(false);
    }

    public virtual void OnInitializePoolObject()
    {
        gameObject.SetActive(true);
        // Moves the object out of PoolObjectRoot to the scene root.
        transform.SetParent(null);
    }

    public static void Release<T>(T _mono) where T : MonoPoolObject
    {
        MonoPoolFactory.Instance.ReleaseMonoPoolObject(_mono);
    }

    public static T Get<T>() where T : MonoPoolObject
    {
        return MonoPoolFactory.Instance.GetMonoPoolObject<T>();
    }

    public static void BuildPool<T>(int count) where T : MonoPoolObject
    {
        MonoPoolFactory.Instance.BuildPool<T>(count);
    }
}

/// <summary>
/// 소스의 코드 단축을 위한 펑션들
/// </summary>
public static class MonoPoolObjectHelper
{
    /// <summary>
    /// MonoPoolObject가 있으면 풀에 넣기
    /// </summary>
    /// <typeparam name="T">MonoPoolObject를 상속받는 타입</typeparam>
    /// <param name="me">MonoPoolObject</param>
    public static void ReleasePoolObject<T>(this T me) where T : MonoPoolObject
    {
        // The null check also catches destroyed Unity objects, which compare equal to null.
        if (me != null)
        {
            MonoPoolObject.Release(me);
            me = null;
        }
    }
}
