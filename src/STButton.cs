using UnityEngine.UI;

/// <summary>
/// The Button component of the alter-sidian (PVP) screens.
/// </summary>
public class STButton : Button
{
}
