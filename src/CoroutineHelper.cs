/*
 * Turns a callback-style method into a Coroutine a caller can yield on. Each call registers a
 * fresh index in a pending set and hands the method a wrapped callback. The method is invoked, and
 * then a coroutine is started that waits frame by frame until the wrapped callback removes that
 * index. The user callback runs before the index is removed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AL;

public class CoroutineHelper
{
    HashSet<int> _flag = new HashSet<int>();

    /// <summary>
    /// The index is static so it stays unique across all helper instances, while each instance
    /// keeps its own pending set.
    /// </summary>
    static int _index = 0;

    public Coroutine Wait(MonoBehaviour coroutineObjet, Action<Action<object>> method, Action<object> cb)
    {
        int index = _index++;
        Action<object> onCb = Wait(coroutineObjet, method, cb, index);

        // The method runs after its index is registered. If the method calls back synchronously,
        // the index is already gone when the coroutine starts, and the coroutine ends on its first
        // check.
        method(onCb);

        return coroutineObjet.StartCoroutine(Start(index));
    }

    public Coroutine Wait<TypeName1>(MonoBehaviour coroutineObjet, Action<TypeName1, Action<object>> method, TypeName1 arg1,
        Action<object> cb)
    {
        int index = _index++;
        Action<object> onCb = Wait(coroutineObjet, method, cb, index);

        method(arg1, onCb);

        return coroutineObjet.StartCoroutine(Start(index));
    }

    public Coroutine Wait<TypeName1, TypeName2>(MonoBehaviour coroutineObjet, Action<TypeName1, TypeName2, Action<object>> method, TypeName1 arg1,
        TypeName2 arg2, Action<object> cb)
    {
        int index = _index++;
        Action<object> onCb = Wait(coroutineObjet, method, cb, index);

        method(arg1, arg2, onCb);

        return coroutineObjet.StartCoroutine(Start(index));
    }

    public Coroutine Wait<TypeName1, TypeName2, TypeName3>(MonoBehaviour coroutineObjet, Action<TypeName1, TypeName2, TypeName3, Action<object>> method,
        TypeName1 arg1, TypeName2 arg2, TypeName3 arg3, Action<object> cb)
    {
        int index = _index++;
        Action<object> onCb = Wait(coroutineObjet, method, cb, index);

        method(arg1, arg2, arg3, onCb);

        return coroutineObjet.StartCoroutine(Start(index));
    }

    private Action<object> Wait(MonoBehaviour CoroutineObjet, object method, Action<object> cb, int index)
    {
        // A null host or method is logged and thrown before anything is registered.
        if (CoroutineObjet == null || method == null)
        {
            Debug.LogError(AL.Logger.Write("error", "coroutineHelper", "wait"));
            throw new Exception("coroutineHelper");
        }

        _flag.Add(index);

        return result =>
        {
            cb(result);
            _flag.Remove(index);
        };
    }

    IEnumerator Start(int index)
    {
        // Yielding 0 waits one frame between checks.
        while (_flag.Contains(index))
        {
            yield return 0;
        }
    }
}
