/*
 * Destroys its own GameObject once DelayTime seconds of scaled time have passed after Start.
 */
using System.Collections;
using UnityEngine;

public class AutoDestroy : MonoBehaviour
{
	public float DelayTime;

	private IEnumerator Start()
	{
		yield return new WaitForSeconds(DelayTime);
		Destroy(gameObject);
	}
}
