/*
 * A MonoBehaviour whose Start and Update hooks have no body.
 */
using UnityEngine;

public class OperatorThumnail : MonoBehaviour
{
	void Start ()
    {
	
	}
	
	void Update ()
    {
	
	}
}
