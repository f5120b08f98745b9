/*
 * Damage text variant that applies the green gradient to itself on Awake.
 */
using UnityEngine;

public class HealPrintText : DamagePrintText
{
    
    protected override void Awake()
    {
        base.Awake();

        SetColorSet(ColorType.Green);
    }

}
