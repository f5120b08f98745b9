/*
 * Shake phases numbered from 0: fading in, fading out, sustained, then inactive.
 */
using UnityEngine;

public enum GameShakeState
{
    FadingIn = 0,
    FadingOut,
    Sustained,
    Inactive
};
