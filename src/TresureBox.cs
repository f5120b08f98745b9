/*
 * Drives a treasure-box reveal through the animationType state. Init resets the position and sets
 * Bounce. StartBounce stores the end callback and loops a scale pulse with particles while the
 * state stays Bounce. StartGetReward, which acts only in Bounce, stops the pulse, waits for the
 * touch particles to finish, drops the box 250 units and calls the end callback after 0.2 seconds.
 */
using System;
using System.Collections;
using UnityEngine;

public class TresureBox : MonoBehaviour 
{
	private Vector3 bounceScale = new Vector3(1.2f , 1.2f , 0f);
	private Vector3 bounceBeforeScale = new Vector3(1f , 1f , 0f);

	public ParticleSystem touchTimeparticleSystem;
	public ParticleSystem boucnceTimeParticleSystem;

	private AnimationType animationType;

	private bool bounceStateFlag;
	private Action _endAction;
	
	public enum AnimationType
	{
		Bounce,
		Particle,
		ShowEachReward,
		ShowTotalReward,
		End,
	}
	
	private void Start()
	{
	}
	
	/// <summary>
	/// This coroutine is started and stopped by its name string, and StopBounce relies on that
	/// name.
	/// </summary>
	private IEnumerator BounceTresureBox()
	{
		bounceStateFlag = true;
		boucnceTimeParticleSystem.gameObject.SetActive(true);
		boucnceTimeParticleSystem.Play();
		
		// One pulse cycle waits 1.2 seconds in total. The state is checked only at the top of the
		// loop, but StopCoroutine ends it at once.
		while(animationType == AnimationType.Bounce)
		{
			LeanTween.scale(gameObject , bounceBeforeScale, 0.1f);		
			
			yield return new WaitForSeconds(0.15f);
			
			LeanTween.scale(gameObject , bounceScale, 0.1f);
			yield return new WaitForSeconds(0.15f);
			LeanTween.scale(gameObject , bounceBeforeScale, 0.3f);
			
			yield return new WaitForSeconds(0.3f);
			
			LeanTween.scale(gameObject , bounceScale, 0.3f);

			yield return new WaitForSeconds(0.6f);
		}
	}
	
	private IEnumerator ShowReward()
	{
		StopBounce();
		touchTimeparticleSystem.gameObject.SetActive(true);
		touchTimeparticleSystem.Play();
		
		// Polled every 0.1 seconds, so the drop waits until the touch particles stop playing.
		while(touchTimeparticleSystem.isPlaying)
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		animationType = AnimationType.ShowEachReward;
		touchTimeparticleSystem.gameObject.SetActive(false);
		LeanTween.moveLocalY(gameObject , transform.localPosition.y - 250f , 0.2f);
		// StartBounce must already have stored a callback when this runs 0.2 seconds later, in
		// step with the drop tween.
		LeanTween.delayedCall(0.2f, () => {
			_endAction();
		});
		
		// Keeps the coroutine alive while the state stays ShowEachReward.
		while(animationType == AnimationType.ShowEachReward)
		{
			yield return new WaitForSeconds(0.1f);
		}
	}
	
	public void StartBounce(Action endAction)
	{
		_endAction = endAction;
		StartCoroutine("BounceTresureBox");
	}
	
	public void StopBounce()
	{
		boucnceTimeParticleSystem.gameObject.SetActive(false);
		
		StopCoroutine("BounceTresureBox");
		animationType = AnimationType.Particle;
		// A zero-duration tween snaps the box back to normal size at once.
		LeanTween.scale(gameObject , bounceBeforeScale, 0f);
		
	}
	
	public void StartGetReward()
	{
		// ShowReward immediately moves the state to Particle through StopBounce, so a second touch
		// does not start the reveal again.
		if ( animationType == AnimationType.Bounce)
		{
			StartCoroutine("ShowReward");
		}
	}
	
	public void Init()
	{
		LeanTween.moveLocalY(gameObject , 0 , 0f);
		animationType = AnimationType.Bounce;
	}
}
