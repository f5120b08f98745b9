/*
 * Colors a view's background by altar energy, at Start and again on each UpdateColor call.
 */
using UnityEngine;

public class AltarBackView : MonoBehaviour
{
    [SerializeField]
    private UIView _view;

    private Color[] _backColors = new[] {
        new Color(1, 0.6f, 0),
        new Color(0.392156863f, 1, 0.196078431f),
        new Color(0.2f, 0.4f, 0.8f),
        Color.red,
    };

    private void Start()
    {
        UpdateColor();
    }

    public void UpdateColor()
    {
        int altarEnergy = 0;
        // Normal altars use the user's current altar energy and Charge altars the energy held
        // before charging; any other type leaves energy at 0.
        switch (LSUIHandler.Inst.altar.type)
        {
            case LSUIHandler.Altar.Type.Normal:
                altarEnergy = LSHandler.Inst.user.iAltarEnergy;
                break;

            case LSUIHandler.Altar.Type.Charge:
                altarEnergy = LSUIHandler.Inst.altar.energyBeforeCharge;
                break;
        }

        // The step is used directly as an index, so it must fall within 0 to 3, the four table
        // entries.
        _view.backgroundColor = _backColors[LSUIHandler.Inst.GetAltarEnergyStep(altarEnergy)];
    }
}
