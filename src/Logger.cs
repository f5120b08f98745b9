/*
 * Exposes AL.Logger under the name Logger without adding members.
 */
using UnityEngine;
using AL;

public class Logger : AL.Logger
{
}
