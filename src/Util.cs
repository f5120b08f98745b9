/*
 * Subclasses AL.Util with no added members, exposing it as Util.
 */
using UnityEngine;


public class Util : AL.Util
{
}
