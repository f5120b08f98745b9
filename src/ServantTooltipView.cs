/*
 * Shows one shared tooltip near a given point, with a servant's number, name, rarity, attribute
 * and step icons. The position is clamped to fixed bounds, and the tooltip scales in and out. The
 * instance is built lazily from a prefab on first access to inst and is parented under the skin
 * camera.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ServantTooltipView : MonoBehaviour
{
    // static variable
    //--------------------------------------------------------------------------/
    static private ServantTooltipView _inst = null;
    /// <summary>
    /// Layout constants in the parent's local units. term works out to (20, 125), which makes
    /// limitX run from -175 to 175 and limitY equal 523.
    /// </summary>
    static private float animationTime = 0.08f;
    static private Vector2 halfSize = new Vector2(125 ,45);
    static private Vector2 term = new Vector2(20, 80f + halfSize.y);
    static private Vector2 limitX = new Vector2(-320 + halfSize.x + term.x, 320f - halfSize.x - term.x);
    static private float limitY = 568 - halfSize.y;
    static private string StepIconImageName = "step_icon";
    static private string StepEmptyImageName = "step_empty";
    static private string StepNoneImageName = "step_none";




    [SerializeField]
    private UIView _thisView;
    [SerializeField]
    private UILabel _servantNumberLabel;
    [SerializeField]
    private UILabel _servantNameLabel;
    [SerializeField]
    private UIImageView _servantRarityImageView;
    [SerializeField]
    private UIImageView _servantAttributeImageView;

    [SerializeField]
    private List<UIImageView> _stepImageView = new List<UIImageView>();

    private int _idServant = 0;

    // gameObject event
    //--------------------------------------------------------------------------/

    public static ServantTooltipView inst
    {
        get
        {
            if (_inst == null)
            {
                _inst = Make();
            }

            return _inst;
        }
    }

    /// <summary>
    /// Make does not set _inst; the inst getter does. When Awake runs during the Instantiate here,
    /// _inst is still null, so the first copy survives, and any copy made after that destroys
    /// itself.
    /// </summary>
    private static ServantTooltipView Make()
    {
        if (_inst != null)
            return _inst;

        GameObject gameObject = Instantiate(Resources.Load("prefab/ServantTooltipView")) as GameObject;

        ServantTooltipView result = gameObject.GetComponent<ServantTooltipView>();

        Vector3 position = result.transform.localPosition;
        result.transform.parent = UICamera.skinCamera.transform;
        result.transform.localPosition = position;

        result._thisView.gameObject.SetActive(false);

        return result;
    }

    private void Awake()
    {
        if (_inst != null)
            Destroy(this.gameObject);
    }



    public void ShowServantTooltip(int idServant, Vector2 showPosition)
    {
        // A request made while the tooltip is visible for a servant is ignored until
        // HideServantTooltip resets _idServant to 0.
        if (this._thisView.gameObject.activeSelf == true && this._idServant != 0)
            return;

        this._idServant = idServant;

        // The tooltip sits 125 above the point, capped at 523. Example: y 450 gives 575, so it is
        // set to 523, while y 100 gives 225. x is clamped to the range -175 to 175.
        if(showPosition.y + term.y > limitY){
            showPosition.y = limitY;
        } else {
            showPosition.y = showPosition.y + term.y;            
        }

        if (showPosition.x < limitX.x)
            showPosition.x = limitX.x;
        else if (showPosition.x > limitX.y)
            showPosition.x = limitX.y;


        this._servantNumberLabel.text = DatatableManager.GetServantAlbumNumber(this._idServant).ToString();
        this._servantNameLabel.text = DatatableManager.GetServantNameByID(this._idServant);
        this._servantRarityImageView.SetTk2dImage(LSUIHandler.Inst.StringBuilderAppendFormat("star{0}", DatatableManager.GetServantRarityByID(this._idServant)));
        this._servantAttributeImageView.SetTk2dImage(LSUIHandler.Inst.StringBuilderAppendFormat("attribute_{0}", DatatableManager.GetServantAttributeByID(this._idServant)));

        this._thisView.StopAllAnimation (true);

        // The duration scales with how much growing remains. A tooltip caught half-hidden at scale
        // 0.5 takes 0.04 seconds to reach full size.
        float ratio = 1.0f - this._thisView.transform.localScale.x;
		this._thisView.gameObject.SetActive (true);
        this._thisView.transform.localPosition = new Vector3(showPosition.x, showPosition.y, this._thisView.transform.localPosition.z);
        this._thisView.ChangeScaleAnimation (animationTime * ratio, 1.0f, 1.0f, UIView.AnimationCurveOption.EaseOut, null, null, 1);

        int index = 0;
        // Slots below the current step get the step icon, slots up to the max step get the empty
        // image, and the rest get the none image. Both bounds are capped at the slot count, and if
        // the current step exceeds the max, the empty range is skipped.
        int max1 = Mathf.Min((int)LSHandler.Inst.user.GetCurrentServantStep(idServant), this._stepImageView.Count);
        int max2 = Mathf.Min((int)LSHandler.Inst.user.GetMaxServantStep(idServant), this._stepImageView.Count);

        for (; index < max1; index++)
            this._stepImageView[index].SetTk2dImage(StepIconImageName);

        for (; index < max2; index++)
            this._stepImageView[index].SetTk2dImage(StepEmptyImageName);

        for (; index < this._stepImageView.Count; index++)
            this._stepImageView[index].SetTk2dImage(StepNoneImageName);
    }

    public void HideServantTooltip()
    {
        if (this._thisView.gameObject.activeSelf == false)
            return;

        this._idServant = 0;

        this._thisView.StopAllAnimation(true);

        // Shrink time is proportional to the current scale, and the view is deactivated only when
        // the animation completes.
        float ratio = this._thisView.transform.localScale.x;
        this._thisView.ChangeScaleAnimation(animationTime * ratio, 0.0f, 0.0f, UIView.AnimationCurveOption.EaseOut, delegate()
        {
            this._thisView.gameObject.SetActive(false);
        });
    }
}
