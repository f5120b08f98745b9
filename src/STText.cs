using UnityEngine.UI;

/// <summary>
/// The Text component of the alter-sidian (PVP) screens.
/// </summary>
public class STText : Text
{
}
