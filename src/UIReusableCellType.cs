/// <summary>
/// Kinds of reusable table cell; one kind is defined: the servant change cell.
/// </summary>
public enum UIReusableCellType
{
	ServantChangeCell
}
