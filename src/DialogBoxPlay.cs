/*
 * Types text into a UILabel one character at a time, page by page. setData splits the text into
 * pages, or keeps it whole when trimming is off, and resets progress; Update reveals one more
 * character every 0.05 seconds; ShowAllText either completes the current page or advances to the
 * next, and IsPlaying reports whether anything is left to reveal.
 */
using UnityEngine;
using System.Collections.Generic;

public class DialogBoxPlay : MonoBehaviour
{
    private UILabel label;
    private string originText;
    private string curText;

    private int curTextLength;
    private const float textAniDuration = 0.05f;
    private float textAniTime;
    private int curTrimTextIndex;
    private bool isTrimFlag = true;

    private List<string> fitTexts = new List<string>();

    void Awake()
    {
        CustomInit();
    }

    void OnDisable()
    {
        curText = string.Empty;
    }

    void Update()
    {
        textAniTime += Time.deltaTime;


        // Nothing is written once the page index passes the last page.
        if (curTrimTextIndex <= fitTexts.Count - 1 && textAniTime >= textAniDuration)
        {
            textAniTime = 0;

            if (curTextLength < fitTexts[curTrimTextIndex].Length)
            {
                curTextLength++;
                curText = fitTexts[curTrimTextIndex].Substring(0, curTextLength);
            }
            else
            {
                // Reached after ShowAllText jumps the length to the page end, so the whole page
                // appears on the next tick.
                curText = fitTexts[curTrimTextIndex];
            }

            label.text = curText;
        }
    }

    void CustomInit()
    {
        if (label != null) return;

        label = GetComponent<UILabel>();
    }

    public void SetTrimFlag(bool flag)
    {
        isTrimFlag = flag;
    }

    public void setData(string text)
    {
        CustomInit();

        originText = text;
        curText = string.Empty;
        curTextLength = 0;
        textAniTime = 0;
        curTrimTextIndex = 0;

        if (isTrimFlag)
        {
            // The full text is put on the label before GetTrimTexts fills fitTexts, then cleared
            // so typing starts from empty.
            label.text = originText;
            label.GetTrimTexts(ref fitTexts);
            label.text = string.Empty;
        }
        else
        {
            fitTexts.Clear();
            fitTexts.Add(text);
        }
    }

    public bool IsPlaying()
    {
        // True while later pages remain or the last page is not fully typed; false for an empty
        // page list.
        return (curTrimTextIndex < fitTexts.Count - 1) || (curTrimTextIndex == fitTexts.Count - 1 && curTextLength < fitTexts[curTrimTextIndex].Length);
    }

    /// <summary>
    /// On a partly typed page the first call finishes it; on a finished page it moves to the next,
    /// and past the last page Update stops writing.
    /// </summary>
    public void ShowAllText()
    {
        if (curTextLength == fitTexts[curTrimTextIndex].Length)
        {
            curText = string.Empty;
            curTextLength = 0;
            textAniTime = 0;
            curTrimTextIndex++;
        }
        else
        {
            curTextLength = fitTexts[curTrimTextIndex].Length;
        }
    }

    public void ClearText()
    {
        label.text = string.Empty;
    }
}
