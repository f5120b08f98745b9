/*
 * Shows the class emblem for a servant or for a bare class. The image is hidden whenever the class
 * is the basic class named in PvP settings. Both overloads share this show-or-hide step, and the
 * emblem is fetched through a loader component that is added to the image on first use.
 */
using UnityEngine;
using UnityEngine.UI;
public class AlterSidianClassThumnail : MonoBehaviour
{
    [SerializeField] Image classThumnail;
    PVPActor _pvpActor;
    PVPClass _pvpClass;
    public void SetData(PVPActor pvpActor)   
    {
        _pvpActor = pvpActor;
        
        if(_pvpActor.Class.idClass == PvPSetting.Inst.PvPServantClass_Basic)
        {
            classThumnail.gameObject.SetActive(false);
        }
        else
        {
            classThumnail.gameObject.SetActive(true);
            classThumnail.GetOrAddComponent<UIImageEmblemLoader>().LoadTexture(_pvpActor.Class.ClassTBL, UIImageEmblemLoader.SizeDef.Big);
        }
    }
    public void SetData(PVPClass pvpClass)
    {
        _pvpClass = pvpClass;
        // A null class is treated like the basic class, so the emblem is hidden rather than
        // loaded.
        if (_pvpClass == null || _pvpClass.idClass == PvPSetting.Inst.PvPServantClass_Basic)
        {
            classThumnail.gameObject.SetActive(false);
        }
        else
        {
            classThumnail.gameObject.SetActive(true);
            classThumnail.GetOrAddComponent<UIImageEmblemLoader>().LoadTexture(_pvpClass.ClassTBL, UIImageEmblemLoader.SizeDef.Big);
        }
    }
}
