/// <summary>
/// Condition codes grouped by tens, e.g. Explore_AccumulateCount 21 and Explore_Spot 22; only None,
/// Lv, Ap, Mp sit below 10.
/// </summary>
public enum MateConType
{
	None,
	Lv,
	Ap,
	Mp,
	FondCombo = 11,
	FondState,
	Explore_AccumulateCount = 21,
	Explore_Spot,
	Production_AccumulateCount = 31,
	ElectionPeriod = 41,
	Election_AccumulateCount,
	AlbumCount = 51,
	MileageScore = 61,
	SellServant_Accumulate = 71,
	SequenceAttendance = 81,
	ServantChange_Accumulate = 91
}
