/// <summary>
/// Scene slices numbered 0 to 4, with None as the default.
/// </summary>
public enum MateSliceOnScene
{
	None,
	FondForest,
	MapSpots,
	PlayLesson,
	Feed
}
