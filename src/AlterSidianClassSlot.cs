/*
 * Displays one PvP class as a list slot: its class info, a grade and enchant line, and the
 * thumbnail of an equipped servant when there is one. SetData stores the class and the touch
 * callback, and TouchSlot passes the slot itself back to that callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlterSidianClassSlot : MonoBehaviour
{
    public AlterSidianList_ClassInfo list_classInfo;
    public Image pickImage;
    public STText gradeEnchantText;
    public GameObject equipAltersidianThumnailGroup;
    public Image altersidianThumbnail;

    private PVPClass _pvpClass;
    private System.Action<AlterSidianClassSlot> _touchSlotAction;
    private bool _usePickImage = false;

    /// <summary>
    /// The setter is ignored unless the last SetData enabled the pick image, while the getter
    /// always reads the image's active state.
    /// </summary>
    public bool IsPick
    {
        set
        {
            if (_usePickImage) pickImage.gameObject.SetActive(value);
        }
        get
        {
            return pickImage.gameObject.activeSelf;
        }
    }

    public PVPClass PvpClass
    {
        get { return _pvpClass; }
        set { _pvpClass = value; }
    }

    public void SetData(PVPClass pvpClass, System.Action<AlterSidianClassSlot> touchSlotAction, bool usePickImage = false)
    {
        _pvpClass = pvpClass;
        _touchSlotAction = touchSlotAction;
        _usePickImage = usePickImage;

        SetData();
    }

    public void SetData()
    {
        list_classInfo.Init(_pvpClass);

        // The text and the thumbnail group are optional; a grade of "S" with enchant 3 gives " S
        // +3".
        if (gradeEnchantText != null)
        {
            gradeEnchantText.text = SUtil.Format(" {0}  +{1}", _pvpClass.GradeText, _pvpClass.iEnchantLV);
        }

        if (equipAltersidianThumnailGroup != null)
        {
            if (_pvpClass.idServant != 0)
            {
                equipAltersidianThumnailGroup.SetActive(true);
                // A servant id missing from the datatable keeps the group visible but hides the
                // thumbnail; the sprite is assigned only when the load callback runs.
                if (Datatable.Inst.dtServant.ContainsKey(_pvpClass.idServant))
                {
                    altersidianThumbnail.gameObject.SetActive(true);
                    SETool.LoadSprite(Datatable.Inst.dtServant[_pvpClass.idServant].ThumbImage, delegate (Sprite sprite)
                    {
                        altersidianThumbnail.sprite = sprite;
                    });
                }
                else
                {
                    altersidianThumbnail.gameObject.SetActive(false);
                }
            }
            else
            {
                equipAltersidianThumnailGroup.SetActive(false);
            }
            
        }
    }

    public PVPClass GetPvpClass()
    {
        return _pvpClass;
    }

    public void TouchSlot()
    {
        if (_touchSlotAction != null)
        {
            _touchSlotAction(this);
        }
    }

    /// <summary>
    /// Redraws from the stored class object, so changes made to that object become visible.
    /// </summary>
    public void ReLoadSlot()
    {
        SetData();
    }
}
