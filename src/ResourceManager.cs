/*
 * Subclasses AL.ResourceManager to keep one eagerly created instance, reached through Inst.
 */
using UnityEngine;
using AL;

public class ResourceManager : AL.ResourceManager
{
	private static ResourceManager _inst = new ResourceManager();

	public ResourceManager()
	{
	}

	public static ResourceManager Inst
	{
		get {
			return _inst;
		}
	}
}
