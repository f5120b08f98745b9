/*
 * Runs an endless three-step light sequence over a left image, a centre image and a right image,
 * holding each step for a fixed pause. One coroutine drives it, and the effectState field records
 * which step comes next. Start launches the coroutine by name, and OnDisable stops it by the same
 * name.
 */
using System.Collections;
using UnityEngine;

public class MultipleEffectAnimation : MonoBehaviour
{
    [SerializeField]
    private UIImageView leftImage;
    [SerializeField]
    private UIImageView centerImage;
    [SerializeField]
    private UIImageView rightImage;

    public const string leftLightOnImageName = "ak_arrow";
    public const string leftLightOffImageName = "ak_arrow1";
    public const string centerLightOnImageName = "ak_box1";
    public const string centerLightOffImageName = "ak_box";
    public const string rightLightOnImageName = "ak_arrow";
    public const string rightightOffImageName = "ak_arrow1";

    /// <summary>
    /// Kept between loop passes, so each pass handles one step and then sets the next one.
    /// </summary>
    private EffectState effectState = EffectState.Left;

    private bool started;

    void Start()
    {
        // The coroutine is started by its string name so that StopCoroutine with the same string
        // can stop it.
        StartCoroutine("ImageEffect");
        started = true;
    }

    void OnEnable()
    {
        if (started)
        {
            StartCoroutine("ImageEffect");
        }
    }

    void OnDisable()
    {
        StopCoroutine("ImageEffect");
    }

    private IEnumerator ImageEffect()
    {
        // Each pass runs one case and yields once, so a full cycle takes 0.5 + 0.7 + 0.4 = 1.6
        // seconds.
        while (true)
        {
            switch (effectState)
            {
                case EffectState.Left:
                    leftImage.SetTk2dImage(leftLightOffImageName);
                    // The centre box lights up by being activated, not by swapping its image.
                    centerImage.gameObject.SetActive(true);
                    effectState = EffectState.Center;
                    yield return new WaitForSeconds(0.5f);
                    break;

                case EffectState.Center:
                    centerImage.gameObject.SetActive(false);
                    rightImage.SetTk2dImage(rightLightOnImageName);
                    effectState = EffectState.Right;
                    yield return new WaitForSeconds(0.7f);
                    break;

                case EffectState.Right:
                    rightImage.SetTk2dImage(rightightOffImageName);
                    // Turns the left arrow back on, which completes the cycle.
                    leftImage.SetTk2dImage(leftLightOnImageName);
                    effectState = EffectState.Left;
                    yield return new WaitForSeconds(0.4f);
                    break;
            }
        }
    }

    private enum EffectState
    {
        Left,
        Center,
        Right
    }
}
