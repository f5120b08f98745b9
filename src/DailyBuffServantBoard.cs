/*
 * Holds servant thumbnails set in the inspector; SetDailyBuffData leaves them unchanged.
 */
using System.Collections.Generic;
using UnityEngine;

public class DailyBuffServantBoard : MonoBehaviour
{
    [SerializeField]
    private List<ServantThumbnail> dailyBuffServantThumbnailList;

    public void SetDailyBuffData()
    {
    }
}
