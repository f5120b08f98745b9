/*
 * Component with empty Start and Update, so it has no behaviour.
 */
using UnityEngine;


public class UServantThumnail : MonoBehaviour 
{
	private void Start () {
		
	}
	
	private void Update () 
	{
		
	}
}
