/*
 * Shows one lazily created tooltip with a servant's album number, name, rarity and attribute near
 * a position, and scales it in and out with a short animation. The inst getter builds it from a
 * prefab in Resources under the skin camera, and Awake destroys any copy made once an instance
 * exists. Show and Hide share _idServant: while the tooltip is visible for a nonzero id, further
 * show calls are ignored until Hide resets the id.
 */
using UnityEngine;

public  class TooltipView : MonoBehaviour
{
	[SerializeField]
	private UIView _thisView = null;

	[SerializeField]
	private UILabel _servantNumberLabel = null;
	[SerializeField]
	private UILabel _servantNameLabel = null;
	[SerializeField]
	private UIImageView _servantRarityImageView = null;
	[SerializeField]
	private UIImageView _servantAttributeImageView = null;

	private int _idServant = 0;

	private static TooltipView _inst = null;
	public static TooltipView inst {
		get {
			if (_inst == null)
			{
				_inst = Make();
			}
			return _inst;
		}
	}

	private static float animationTime = 0.08f;
	/// <summary>
	/// With these values the tooltip's x is kept within -175..175, it sits 125 above the given
	/// point, and its y is capped at 523.
	/// </summary>
	private static Vector2 halfSize = new Vector2 (125.0f, 45.0f);
	private static Vector2 term = new Vector2 (20.0f, 80.0f + halfSize.y);
	private static Vector2 limitX = new Vector2 (-320.0f + halfSize.x + term.x, 320.0f - halfSize.x - term.x);
	private static float limitY = 568.0f - halfSize.y;

	private static TooltipView Make()
	{
		if (_inst != null)
		{
			return _inst;
		}

		TooltipView tooltipViewInstance = (Instantiate(Resources.Load("prefab/TooltipView")) as GameObject).GetComponent<TooltipView>();
		// Reparenting keeps the world position, so the prefab's local offset is restored
		// afterwards.
		Vector3 originLocalPosition = tooltipViewInstance.transform.localPosition;
		tooltipViewInstance.transform.parent = UICamera.skinCamera.transform;
		tooltipViewInstance.transform.localPosition = originLocalPosition;
		// The tooltip starts hidden, and only ShowServantTooltip activates it.
		tooltipViewInstance._thisView.gameObject.SetActive(false);

		return tooltipViewInstance;
	}

	private void Awake()
	{
		if(_inst != null)
		{
			Destroy(this.gameObject);
		}
	}

	public void ShowServantTooltip(int idServant, Vector2 showPosition)
	{
		if(_thisView.gameObject.activeSelf == true && _idServant != 0)
		{
			return;
		}

		_idServant = idServant;

		// A point at y 300 puts the tooltip at 425, while y 450 would give 575 and is capped at
		// 523.
		if(showPosition.y + term.y > limitY)
		{
			showPosition.y = limitY;
		}
		else
		{
			showPosition.y = showPosition.y + term.y;
		}
		if(showPosition.x < limitX.x)
		{
			showPosition.x = limitX.x;
		}
		else if(showPosition.x > limitX.y)
		{
			showPosition.x = limitX.y;
		}

		_servantNumberLabel.text = DatatableManager.GetServantAlbumNumber(_idServant).ToString();
		_servantNameLabel.text = DatatableManager.GetServantNameByID(_idServant);
		_servantRarityImageView.SetTk2dImage(LSUIHandler.Inst.StringBuilderAppendFormat("star{0}", DatatableManager.GetServantRarityByID(_idServant)));
		_servantAttributeImageView.SetTk2dImage(LSUIHandler.Inst.StringBuilderAppendFormat("attribute_{0}", DatatableManager.GetServantAttributeByID(_idServant)));

		_thisView.StopAllAnimation (true);
		// The grow time scales with the growth that remains, so a tooltip caught at scale 0.5
		// finishes growing in 0.04s.
		float currentDuration = 1.0f - _thisView.transform.localScale.x;

		_thisView.gameObject.SetActive (true);
		_thisView.transform.localPosition = new Vector3(showPosition.x, showPosition.y, _thisView.transform.localPosition.z);
		_thisView.ChangeScaleAnimation (animationTime * currentDuration, 1.0f, 1.0f, UIView.AnimationCurveOption.EaseOut);
	}

	public void HideServantTooltip()
	{
		if(_thisView.gameObject.activeSelf == false)
		{
			return;
		}

		_idServant = 0;

		_thisView.StopAllAnimation (true);
		// Shrink time is proportional to the current scale, and the view is deactivated only when
		// the shrink completes.
		float currentDuration = _thisView.transform.localScale.x;
		_thisView.ChangeScaleAnimation (animationTime * currentDuration, 0.0f, 0.0f, UIView.AnimationCurveOption.EaseOut, delegate() {
			_thisView.gameObject.SetActive(false);
		});
	}
}
