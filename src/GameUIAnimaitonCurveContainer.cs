/*
 * Declares an empty asset type whose only member is the inherited static Instance loader.
 */
using UnityEngine;

public class GameUIAnimaitonCurveContainer : CustomAsset<GameUIAnimaitonCurveContainer> 
{
}
