/*
 * Shows a tooltip while a touch is held on this element and hides it when the touch lifts or is
 * cancelled. The serialized _tooltipInterface component is tested at each gesture against the two
 * nested interfaces; a component implementing both drives both the servant tooltip and the text
 * tooltip. Showing is skipped when the servant id is 0 or the text is null or empty, but hiding is
 * always requested from the shared tooltip views.
 */
using UnityEngine;

//TooltipEventer
public class TooltipEventer : UIGestureRecognizer 
{
	public interface IServantTooltipEventer
	{
		int GetIDTooltipServant(TooltipEventer tooltipEventer);
	}

	public interface ITextTooltipEventer
	{
		string GetTextTooltip(TooltipEventer tooltipEventer);
	}
	/* field */
	[SerializeField]
	private MonoBehaviour _tooltipInterface;


	/// <summary>
	/// Empty override: this recognizer acts only through the down, up and cancel handlers.
	/// </summary>
	protected override void CallEvent()
	{
	}

	public override void OnGestureDown (Vector3 touchPoint)
	{
		base.OnGestureDown (touchPoint);

		if(this._tooltipInterface is IServantTooltipEventer)
		{
			// The Vector3 touch point converts implicitly to Vector2 here, dropping z.
			this.ShowServantTooltip(touchPoint);
		}

		if(this._tooltipInterface is ITextTooltipEventer)
		{
			this.ShowTextTooltip(touchPoint);
		}
	}

	public override void OnGestureUp (Vector3 touchPoint)
	{
		base.OnGestureUp (touchPoint);

		if(this._tooltipInterface is IServantTooltipEventer)
		{
			// Hide is called even if the show step returned early, so the shared view must accept
			// a hide when nothing is shown.
			this.HideServantTooltip();
		}

		if(this._tooltipInterface is ITextTooltipEventer)
		{
			this.HideTextTooltip();
		}
	}

	public override void OnGestureCancel (Vector3 touchPoint)
	{
		base.OnGestureCancel (touchPoint);

		if(this._tooltipInterface is IServantTooltipEventer)
		{
			this.HideServantTooltip();
		}

		if(this._tooltipInterface is ITextTooltipEventer)
		{
			this.HideTextTooltip();
		}
	}


	private void ShowServantTooltip(Vector2 touchPoint)
	{
		IServantTooltipEventer servantTooltipEventer = this._tooltipInterface as IServantTooltipEventer;
		if(servantTooltipEventer == null)
			return;

		int idTooltipServant = servantTooltipEventer.GetIDTooltipServant(this);
		// An id of 0 means this element has no servant to show.
		if(idTooltipServant == 0)
			return;

		ServantTooltipView.inst.ShowServantTooltip(idTooltipServant, touchPoint);
	}

	private void HideServantTooltip()
	{
		ServantTooltipView.inst.HideServantTooltip();
	}


	private void ShowTextTooltip(Vector2 touchPoint)
	{
		ITextTooltipEventer tooltipEventer = this._tooltipInterface as ITextTooltipEventer;
		if(tooltipEventer == null)
			return;

		string textTooltip = tooltipEventer.GetTextTooltip(this);
		if(string.IsNullOrEmpty(textTooltip))
			return;

		TextTooltipView.inst.ShowTextTooltip(textTooltip, touchPoint);
	}

	private void HideTextTooltip()
	{
		TextTooltipView.inst.HideTextTooltip();
	}
}
