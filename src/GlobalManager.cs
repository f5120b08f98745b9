/*
 * Keeps a scene-wide instance reachable through Inst and forwards Unity's Start and each frame's
 * Update to Global.Inst.
 */
using UnityEngine;

/// <summary>
/// 全局脚本，继承自 MonoBehavior
/// </summary>
public class GlobalManager : MonoBehaviour {
    private static GlobalManager _inst = null;
    /// <summary>
    /// 全局单例类
    /// </summary>
    public static GlobalManager Inst
    {
        get { return _inst; }
    }

    /// <summary>
    /// unity 主线程初始化，请勿用于创建全局类，且禁用布局，以免产生gc
    /// </summary>
    public void Awake()
    {
        useGUILayout = false;
        // Inst returns null until this Awake has run.
        _inst = this;
    }

    /// <summary>
    /// unity 主线程启动
    /// </summary>
	public void Start () {
        Global.Inst.Start();
	}

    /// <summary>
    /// unity 主线程，每帧执行
    /// </summary>
    public void Update()
    {
        // GUpdate is looked up by its name as a string, so renaming that method silently stops the
        // per-frame forwarding.
        Invoke("GUpdate", 0);
    }

    /// <summary>
    /// 用于延迟 Update
    /// </summary>
    public void GUpdate()
    {
        Global.Inst.Update();
    }
}
