/*
 * Holds a parent link and a list of children, forming a category tree.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameCatagory
{
	private GameCatagory mParentCategory;
	private List<GameCatagory> mChildCategory = new List<GameCatagory>();
}
