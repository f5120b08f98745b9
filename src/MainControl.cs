/*
 * FondForestLevel runs from 0 up to LevelMax at 4; FondForestType has Crystal as 1 and Gold as 2.
 */
using UnityEngine;

public enum FondForestLevel
{
	Level0,
	Level1,
	Level2,
	Level3,
	LevelMax,
};

public enum FondForestType
{
	Crystal = 1,
	Gold = 2,
};
