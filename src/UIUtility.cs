/*
 * Converts between screen pixels, touch input and physical centimetres. A private singleton,
 * created by Init or lazily by the centimetre methods, reads the display size and Screen.dpi once.
 * It caches the centimetre size and the dots per centimetre; the other static members need no
 * instance.
 */
using UnityEngine;
using System;

public class UIUtility
{
    private static UIUtility _utility;
    private Vector2 screenPixelSize = Vector2.zero;
    private Vector2 screenCentimeterSize = Vector2.zero;
    private Vector2 screenInchSize = Vector2.zero;
    private float _deviceDPI = 0.0f;
    private float _deviceDPC = 0.0f;

    #region - Initialize Function -
    private UIUtility()
    {
        screenPixelSize.Set(UICamera.DisplaySize.x, UICamera.DisplaySize.y);
        _deviceDPI = Screen.dpi;

        // DPI 0 means the device reports none, and then the sizes stay zero and _deviceDPC stays
        // 0. Example: 254 DPI gives 100 dots per cm, so 1080 pixels are 10.8 cm.
        if (_deviceDPI != 0) {
            _deviceDPC = _deviceDPI / 2.54f;
            screenInchSize.Set(screenPixelSize.x / _deviceDPI, screenPixelSize.y / _deviceDPI);
            screenCentimeterSize.Set(screenPixelSize.x / _deviceDPC, screenPixelSize.y / _deviceDPC);
        } else {
            Debug.LogError("Utility : DPI is null");
        }
    }

    public static void Init()
    {
        if (_utility == null) {
            _utility = new UIUtility();
        }
    }
    #endregion

    #region - Common Function -
    public static long Millis
    {
        get
        {
            // Ticks are 100 ns, so dividing by 10,000 gives milliseconds of local time counted
            // from year 1, not from the Unix epoch.
            return DateTime.Now.Ticks / 10000;
        }
    }

    public static Vector3 ScreenPositionToWorldPosition(Camera camera, Vector3 position)
    {
        if ( camera == null ) {
            Debug.LogError("Null Camera");
            return Vector3.zero;
        }
        return camera.ScreenToWorldPoint(position);
    }

    public static Vector3 GetTouchScreenPosition()
    {
        // Mobile players use the first touch and the editors use the mouse. A mobile frame with no
        // touch, like any other platform, reaches the log below and returns zero.
        if (    Application.platform == RuntimePlatform.Android ||
                Application.platform == RuntimePlatform.IPhonePlayer ) {

            if (Input.touchCount > 0) {
                return Input.GetTouch(0).position;
            }

        } else if ( Application.platform == RuntimePlatform.OSXEditor ||
                    Application.platform == RuntimePlatform.WindowsEditor) {

            return Input.mousePosition;
        }

        Debug.Log(string.Format("getTouchScreenPosition : unknown platform - {0}", Application.platform));

        return Vector3.zero;
    }

    public static Vector3 GetTouchWorldPosition( Camera camera )
    {
        return ScreenPositionToWorldPosition(camera, GetTouchScreenPosition());
    }

    public static Vector3 GetTouchCentiMeter()
    {
        if ( _utility == null ) {
            Init();
        }
        Vector3 mousePosition = GetTouchScreenPosition();
        float x = mousePosition.x / _utility._deviceDPC;
        float y = mousePosition.y / _utility._deviceDPC;
        return new Vector3(x , y , 0);
    }

    public static Vector2 GetScreenCentimeterSize()
    {
        if ( _utility == null ) {
            Init();
        }
        return _utility.screenCentimeterSize;
    }
    #endregion
    #region - Util-Function -

    public static float PixelToCentimeter(float pixel)
    {
        if(_utility == null) {
            Init();
        }

        // Divides pixels by dots per centimetre; e.g. 200 px at 100 dots per cm is 2 cm.
        return pixel  / _utility._deviceDPC;
    }

    #endregion
}
