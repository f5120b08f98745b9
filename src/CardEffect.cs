/*
 * Moves two particle views through chained position animations between the points (0,0), (640,0),
 * (0,906) and (640,906), then restarts the sequence.
 */
using UnityEngine;

public class CardEffect : MonoBehaviour {

	[SerializeField] private UIView cardTopParticle;
	[SerializeField] private UIView cardBottomParticle;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Each step starts in the previous step's completion callback, and the two views run their
	/// chains at the same time.
	/// </summary>
	public void StartParticle(){
		cardBottomParticle.ChangePositionAnimation( 1.0f, 0, 0, UIView.AnimationCurveOption.EaseIn, () => {
			cardBottomParticle.ChangePositionAnimation( 1.0f, 0, 906, UIView.AnimationCurveOption.EaseIn, () => {
			});
		});

		cardTopParticle.ChangePositionAnimation(1.0f, 640, 906, UIView.AnimationCurveOption.EaseIn, () => {
			cardTopParticle.ChangePositionAnimation( 1.0f, 640, 0, UIView.AnimationCurveOption.EaseIn, () => {
				cardTopParticle.ChangePositionAnimation( 1.0f, 0, 0, UIView.AnimationCurveOption.EaseIn, () => {
					cardTopParticle.ChangePositionAnimation( 1.0f, 0, 906, UIView.AnimationCurveOption.EaseIn, () => {
					});
				});

				// The bottom view's second chain starts only after the top view's second step
				// finishes.
				cardBottomParticle.ChangePositionAnimation(1.0f, 640, 906, UIView.AnimationCurveOption.EaseIn, () =>{
					cardBottomParticle.ChangePositionAnimation(1.0f, 640, 0, UIView.AnimationCurveOption.EaseIn, () =>{
						// Invoke looks up the method by name, so renaming StartParticle stops the
						// loop.
						Invoke("StartParticle",1f);
					});
				});
				
			});
		});
	}
}
