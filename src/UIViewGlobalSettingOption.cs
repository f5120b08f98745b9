/// <summary>
/// Holds one member, Label_LineBreakMode, which takes the default value zero.
/// </summary>
public enum UIViewGlobalSettingOption
{
	Label_LineBreakMode,
}
