/*
 * Holds the frame data for a sprite animation: sprite names in a tk2d collection, each frame's
 * duration and the running total of durations, which marks when each frame ends. The context-menu
 * helpers only fill entries that already exist, so the lists must be sized first. isValid stays
 * false until all three lists share one non-zero length and a collection is set.
 */
using System.Collections.Generic;
using UnityEngine;

public class UISpriteAnimation : MonoBehaviour
{
    [SerializeField]
    private string prefixTextureName;
    [SerializeField]
    private int startNumber;
    [SerializeField]
    private float defaultTime;

    public tk2dSpriteCollectionData tk2dSpriteCollectionData;
    public List<string> tk2dTextureNameList = new List<string>();
    public List<float> timeList = new List<float>();
    public List<float> sumTimeList = new List<float>();

    public bool isValid
    {
        get { return tk2dSpriteCollectionData != null && tk2dTextureNameList.Count != 0 && tk2dTextureNameList.Count == timeList.Count && timeList.Count == sumTimeList.Count; }
    }

    public int count
    {
        get { return isValid ? tk2dTextureNameList.Count : 0; }
    }

    public float animationDuration
    {
        // The last running total is the full length; three frames of 0.1 give sums 0.1, 0.2, 0.3
        // and a duration of 0.3.
        get { return isValid ? sumTimeList[count - 1] : 0f; }
    }

    [ContextMenu("MakeTk2dTextureNameList")]
    public void MakeTk2dTextureNameList()
    {
        for (int i = 0; i < tk2dTextureNameList.Count; i++)
        {
            // Names are the prefix plus the index offset by startNumber, e.g. prefix walk with
            // startNumber 1 gives walk1, walk2.
            tk2dTextureNameList[i] = string.Format("{0}{1}", prefixTextureName, i + startNumber);
        }
    }

    [ContextMenu("MakeTimeList")]
    public void MakeTimeList()
    {
        for (int i = 0; i < timeList.Count; i++)
        {
            timeList[i] = defaultTime;
        }

        MakeSumTimeList();
    }

    [ContextMenu("MakeSumTimeList")]
    public void MakeSumTimeList()
    {
        float v = 0f;

        // Reads timeList by the same index, so timeList needs at least as many entries as
        // sumTimeList.
        for (int i = 0; i < sumTimeList.Count; i++)
        {
            v += timeList[i];
            sumTimeList[i] = v;
        }
    }

    public void CopyTo(UISpriteAnimation spriteAnimation)
    {
        if (spriteAnimation == null)
            return;

        spriteAnimation.prefixTextureName = prefixTextureName;
        spriteAnimation.startNumber = startNumber;
        spriteAnimation.defaultTime = defaultTime;

        spriteAnimation.tk2dSpriteCollectionData = tk2dSpriteCollectionData;
        // The lists are copied, so later edits on either component stay separate; the collection
        // reference is shared.
        spriteAnimation.tk2dTextureNameList = new List<string>(tk2dTextureNameList);
        spriteAnimation.timeList = new List<float>(timeList);
        spriteAnimation.sumTimeList = new List<float>(sumTimeList);
    }
}
