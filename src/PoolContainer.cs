/*
 * Static pools hand out Vector3, Vector2 and Color values from ObjectPoolBase instances, with
 * overloads that fill in the components. Extension methods let a value be handed back to the pool
 * of its own type through RelesePool. Values taken with Get are meant to be returned through
 * Release or RelesePool when their user is finished, as the skill cut-in does after its tweens
 * end.
 */
using UnityEngine;


internal static class Vector3Pool
{
	private static readonly ObjectPoolBase<Vector3> s_ListPool = new ObjectPoolBase<Vector3>(null, null);

	public static Vector3 Get()
	{
		return s_ListPool.Get();
	}

	public static Vector3 Get(float x, float y, float z)
	{
        Vector3 v = s_ListPool.Get();
		v.Set(x, y, z);
        return v;
    }

    public static Vector3 Get(float x, float y)
    {
        Vector3 v = s_ListPool.Get();
        // The two-argument overload sets z to 0, which suits 2D anchored UI positions.
        v.Set(x, y, 0);
        return v;
    }

	public static void Release(Vector3 toRelease)
	{
        s_ListPool.Release(toRelease);
	}
}


internal static class Vector2Pool
{
	private static readonly ObjectPoolBase<Vector2> s_ListPool = new ObjectPoolBase<Vector2>(null, null);

	public static Vector2 Get()
	{
		return s_ListPool.Get();
	}

	public static Vector2 Get(float x, float y)
	{
        Vector2 v = s_ListPool.Get();
        v.Set(x, y);
        return v;
    }

	public static void Release(Vector2 toRelease)
	{
        s_ListPool.Release(toRelease);
	}
}

internal static class ColorPool
{
    private static readonly ObjectPoolBase<Color> s_ListPool = new ObjectPoolBase<Color>(null, null);

    /// <summary>
    /// Every channel defaults to 1, so Get() with no arguments gives opaque white.
    /// </summary>
    public static Color Get(float r = 1, float g = 1, float b = 1, float a = 1)
    {
        Color c = s_ListPool.Get();
        c.r = r;
        c.g = g;
        c.b = b;
        c.a = a;
        return c;
    }

    public static void Release(Color toRelease)
    {
        s_ListPool.Release(toRelease);
    }
}


public static class PoolContainerHelper
{
    /// <summary>
    /// Each overload forwards to the pool matching the value's type, so a pooled value can be
    /// returned with value.RelesePool().
    /// </summary>
    public static void RelesePool(this Color _me)
    {
        ColorPool.Release(_me);
    }

    public static void RelesePool(this Vector2 _me)
    {
        Vector2Pool.Release(_me);
    }

    public static void RelesePool(this Vector3 _me)
    {
        Vector3Pool.Release(_me);
    }
}
