/*
 * Drives the per-frame OnUpdate and OnLateUpdate of every registered UIView from a single
 * MonoBehaviour, and holds global view options such as a forced label line-break mode. Views
 * register through AddView and RemoveView; while a pass iterates the set, these changes are queued
 * and applied after it. The registry and options are static, so they exist with or without an
 * instance, and a second instance destroys its GameObject.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIViewGlobalSetting : MonoBehaviour
{
    static private UIViewGlobalSetting _inst  = null;
    /// <summary>
    /// True while Update or LateUpdate enumerates _viewSet. Changing a HashSet during enumeration
    /// would throw, so AddView and RemoveView queue their changes instead.
    /// </summary>
    static private bool _isUpdating           = false;
    static private HashSet<UIView> _viewSet = new HashSet<UIView>();
    static private HashSet<UIView> _mutexAddViewSet = new HashSet<UIView>();
    static private HashSet<UIView> _mutexRemoveViewSet = new HashSet<UIView>();
    static private Dictionary<UIViewGlobalSettingOption, object> _globalOption = new Dictionary<UIViewGlobalSettingOption, object>();

    private void Awake()
    {
        if ( _inst != null ) {
            Destroy(gameObject);
            return;
        }

        _inst = this;
    }

    private void Update()
    {
        HashSet<UIView>.Enumerator viewSetEnumerator = _viewSet.GetEnumerator();
        _isUpdating = true;
        while ( viewSetEnumerator.MoveNext() ) {
            // Unity's null test also skips destroyed views; inactive or disabled views are skipped
            // but stay registered.
            if ( viewSetEnumerator.Current != null && viewSetEnumerator.Current.gameObject.activeInHierarchy && viewSetEnumerator.Current.enabled )
                viewSetEnumerator.Current.OnUpdate();
        }
        _isUpdating = false;
        // Queued additions are applied after Update and queued removals after LateUpdate. So a
        // view removed during Update still gets this frame's OnLateUpdate, and a view added during
        // LateUpdate is only inserted after the next Update.
        CheckMutexAddView();
    }

    private void LateUpdate()
    {
        HashSet<UIView>.Enumerator viewSetEnumerator = _viewSet.GetEnumerator();
        _isUpdating = true;
        while ( viewSetEnumerator.MoveNext() ) {
            if ( viewSetEnumerator.Current != null && viewSetEnumerator.Current.gameObject.activeInHierarchy && viewSetEnumerator.Current.enabled )
                viewSetEnumerator.Current.OnLateUpdate();
        }
        _isUpdating = false;
        CheckMutexRemoveView();
    }

    private static void CheckMutexAddView()
    {
        if ( _mutexAddViewSet.Count <= 0 )
            return;

        HashSet<UIView>.Enumerator viewSetEnumerator = _mutexAddViewSet.GetEnumerator();
        while ( viewSetEnumerator.MoveNext() ) {
            _viewSet.Add( viewSetEnumerator.Current );
        }
        _mutexAddViewSet.Clear();
    }

    private static void CheckMutexRemoveView()
    {
        if ( _mutexRemoveViewSet.Count <= 0 )
            return;

        HashSet<UIView>.Enumerator viewSetEnumerator = _mutexRemoveViewSet.GetEnumerator();
        while ( viewSetEnumerator.MoveNext() ) {
            _viewSet.Remove( viewSetEnumerator.Current );
        }
        _mutexRemoveViewSet.Clear();
    }

    public static void AddView( UIView view )
    {
        if ( _isUpdating ) {
            // Adding again cancels a queued removal, but removing does not cancel a queued
            // addition, which is applied at its own point in the frame.
            _mutexRemoveViewSet.Remove( view );
            _mutexAddViewSet.Add( view );
            return;
        }

        _viewSet.Add( view );
    }

    public static void RemoveView( UIView view )
    {
        if ( _isUpdating ) {
            _mutexRemoveViewSet.Add( view );
            return;
        }

        _viewSet.Remove( view );
    }

    public static bool ContainOption ( UIViewGlobalSettingOption globalOption ) {
        return _globalOption.ContainsKey( globalOption );
    }

    /// <summary>
    /// Returns null when the option was never set or has been reset.
    /// </summary>
    public static object GetOption ( UIViewGlobalSettingOption globalOption ) {
        if ( !ContainOption( globalOption ) ) {
            return null;
        }
        return _globalOption[globalOption];
    }

    /// <summary>
    /// Negative enum values are ignored. Otherwise the mode is stored and Commit is called at once
    /// on every registered UILabel.
    /// </summary>
    public static void SetForceLineBreakMode ( UILineBreakMode lineBreakMode ) {
        if ( (int)lineBreakMode < 0 ) {
            return;
        }

        _globalOption[UIViewGlobalSettingOption.Label_LineBreakMode] = lineBreakMode;

        foreach ( UIView view in _viewSet ) {
            if(view is UILabel) {
                (view as UILabel).Commit();
            }
        }
    }

    public static void ResetForceLineBreakMode () {
        _globalOption.Remove(UIViewGlobalSettingOption.Label_LineBreakMode);

        foreach ( UIView view in _viewSet ) {
            if(view is UILabel) {
                (view as UILabel).Commit();
            }
        }
    }

    /// <summary>
    /// Commits every registered label without changing any option.
    /// </summary>
    public static void UpdateLabel () {
        foreach ( UIView view in _viewSet ) {
            if(view is UILabel) {
                (view as UILabel).Commit();
            }
        }
    }
}
