/*
 * Lets a TooltipEventer ask its implementer for the integer servant id its tooltip should show.
 */
using UnityEngine;

public interface ITooltipEventer
{
	int GetIDTooltipServant(TooltipEventer tooltipEventer);
}
