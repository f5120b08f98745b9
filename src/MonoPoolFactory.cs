/*
 * Keeps per-type pools of inactive prefab instances, keyed by component type. BuildPool loads the
 * prefab from Resources by a path combining MonoPoolObjectsPath with the type name, or reuses the
 * cached prefab, and instantiates deactivated copies under a shared root. GetMonoPoolObject
 * removes an idle instance and activates it, refilling the pool when it is empty;
 * ReleaseMonoPoolObject reparents, deactivates and appends the instance. A type must be built
 * before Get or Release, otherwise an error is logged.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class T1ListDictionary<T1> : Dictionary<System.Type, List<T1>>
{

}

public class StringListDictionary<T1> : Dictionary<string, List<T1>>
{

}

public class T1QueueDictionary<T1> : Dictionary<System.Type, Queue<T1>>
{

}

public class T1FucDictionary<T1> : Dictionary<System.Type, System.Func<T1>>
{

}
public class MonoPoolFactory : Singleton<MonoPoolFactory>
{
    public static readonly string MonoPoolObjectsPath = "MonoPoolObjects";

    private Transform m_PoolObjectRoot;
    public Transform PoolObjectRoot
    {
        get
        {
            // Created on first access, and again if the root was destroyed, since a destroyed
            // Unity object compares equal to null.
            if (m_PoolObjectRoot == null)
            {
                m_PoolObjectRoot = new GameObject("PoolObjectRoot").transform;
                m_PoolObjectRoot.SetParent(transform);
            }
            return m_PoolObjectRoot;
        }
        set { m_PoolObjectRoot = value; }
    }
    /// <summary> 한번 읽은것은 추후 파일로드를 하지 않고 로드 됨.  </summary>
	private T1ListDictionary<MonoPoolObject> m_MonoPoolObjectPool = new T1ListDictionary<MonoPoolObject>();
    /// <summary>
    /// Holds the prefab for each exact type; a key here, together with a key in the pool
    /// dictionary, marks a pool as built for Get and Release.
    /// </summary>
    private Dictionary<System.Type, Object> m_MonoPoolObjectSource = new Dictionary<System.Type, Object>();

    public void BuildPool<T>(int _buildCount) where T : MonoPoolObject
    {
        Object _source = null;

        // 해당 T타입으로 로드되어있는 Object가 있는지 검사
        if (m_MonoPoolObjectSource.ContainsKey(typeof(T)))
        {
            // 있으면 있는 객체 로드
            _source = m_MonoPoolObjectSource[typeof(T)];
        }
        else
        {
            // 없으면 리소스 로드
            _source = Resources.Load<Object>(SUtil.FullPath(MonoPoolObjectsPath, typeof(T).Name));
        }

        BuildPool<T>(_buildCount, _source);
    }

    private void BuildPool<T>(int _buildCount, Object _source) where T : MonoPoolObject
    {
        m_MonoPoolObjectSource[typeof(T)] = _source;

        List<MonoPoolObject> _pool = null;

        if (!m_MonoPoolObjectPool.ContainsKey(typeof(T)))
        {
            _pool = new List<MonoPoolObject>();
            m_MonoPoolObjectPool.Add(typeof(T), _pool);
        }
        else
        {
            _pool = m_MonoPoolObjectPool[typeof(T)];
        }

        int poolCount = _pool.Count;

        // Tops the idle list up to _buildCount rather than adding _buildCount: with 4 idle and a
        // request of 10, 6 are made; with 12 idle, none are. Instances already handed out are not
        // counted.
        for (int i = 0; i < _buildCount - poolCount; i++)
        {
            GameObject _instance = GameObject.Instantiate(_source) as GameObject;
            T TInstance = _instance.GetComponent<T>();
            // New copies are deactivated and parked under the root so they start in the same state
            // as released ones.
            TInstance.OnReleasePoolObject();
            TInstance.m_Trans.SetParent(PoolObjectRoot);

            _pool.Add(TInstance);
        }
    }

    public void DestroyPool<T>() where T : MonoPoolObject
    {
        System.Type _type = typeof(T);
        DestroyPool(_type);
    }

    public void DestroyPool(System.Type type)
    {
        // Dropping the source forces a fresh Resources.Load on the next BuildPool. Instances
        // handed out before this call are not held here, and releasing one later takes the
        // missing-pool branch and destroys it.
        m_MonoPoolObjectSource.Remove(type);

        if (m_MonoPoolObjectPool.ContainsKey(type))
        {
            List<MonoPoolObject> _pool = m_MonoPoolObjectPool[type];

            for (int i = 0; i < _pool.Count; i++)
            {
                if (_pool[i] != null)
                    _pool[i].gameObject.DestroyImmediateGameObject();
            }

            m_MonoPoolObjectPool.Remove(type);
        }
    }

    public T GetMonoPoolObject<T>() where T : MonoPoolObject
    {
        System.Type _type = typeof(T);

        if (!m_MonoPoolObjectPool.ContainsKey(_type)
            || !m_MonoPoolObjectSource.ContainsKey(_type))
        {
            Debug.LogError("PopMonoPoolObject Error You Must First Build Pool Type : " + typeof(T));            
            return null;
        }

        MonoPoolObject _ret = null;
        List<MonoPoolObject> _pool = m_MonoPoolObjectPool[_type];

        // An empty idle list is refilled with 10 new copies from the cached source, so the take
        // below has an element.
        if (_pool.Count == 0)
        {
            BuildPool<T>(10, m_MonoPoolObjectSource[_type]);
        }

        _ret = _pool[0];
        _pool.RemoveAt(0);
        _ret.OnInitializePoolObject();
        return _ret as T;
    }
    public void DestroyPool()
    {
        m_MonoPoolObjectSource.Clear();
        foreach (List<MonoPoolObject> pool in m_MonoPoolObjectPool.Values)
        {
            for (int i = 0; i < pool.Count; i++)
            {
                Destroy(pool[i].gameObject);
            }
        }
        m_MonoPoolObjectPool.Clear();
    }

    public void ReleaseMonoPoolObject<T>(T TInstance) where T : MonoPoolObject
    {
        // The lookup uses the runtime type, not T, so a subclass such as HealPrintText returns to
        // its own pool and needs its own BuildPool.
        if (!m_MonoPoolObjectPool.ContainsKey(TInstance.GetType())
            || !m_MonoPoolObjectSource.ContainsKey(TInstance.GetType()))
        {
            Debug.LogError("PushMonoPoolObject Error.. Not Exist Pool. Type : " + TInstance.GetType());
            Destroy(TInstance.gameObject);
            return;
        }

        TInstance.m_Trans.SetParent(PoolObjectRoot);
        TInstance.OnReleasePoolObject();
        m_MonoPoolObjectPool[TInstance.GetType()].Add(TInstance);
    }
}

public class MonoSingle<T> : MonoTransObject where T : class
{
    public static T mThis;

    protected override void Awake()
    {
        base.Awake();
        // Each Awake overwrites mThis, so it refers to the last awakened instance; the as cast
        // yields null when this component is not a T.
        mThis = this as T;
    }
}

public class MonoTransObject : MonoBehaviour
{
    public Transform m_Trans;
	[HideInInspector]
	public RectTransform m_Rc;

	protected virtual void Awake()
	{
		m_Trans = transform;
		// m_Rc is null on objects with a plain Transform.
		m_Rc = m_Trans as RectTransform;
	}
}
