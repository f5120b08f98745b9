/*
 * Draws particle effects under the first touch: a burst when it begins, and a trail that follows
 * it while it moves and is switched off when it stays still or ends. Update runs the begin and
 * move handlers only while the camera's eventMask is not 0, but always runs the end handler, so a
 * trail cannot stay on. Only touch index 0 is read, so other fingers are ignored.
 */
using UnityEngine;

public class TouchParticle : MonoBehaviour
{
    [SerializeField] private Camera mainCamera = null;
    [SerializeField] private ParticleSystem touchDownParticleSystem = null;
    [SerializeField] private ParticleSystem touchMoveParticleSystem = null;

    /// <summary>
    /// Time gathered since the last trail update; reset when a touch begins, on stationary frames
    /// and after each update.
    /// </summary>
    private float moveUpdateTimeTick = 0f;
    private float moveUpdateTimeInterval = 0.02f;

    private void Awake()
    {
        // Falls back to the camera tagged MainCamera when none is assigned in the Inspector.
        if (mainCamera == null)
            mainCamera = Camera.main;
    }

	private void Update()
	{
        if (mainCamera.eventMask != 0)
        {
            TouchDownEvent();
            TouchMoveEvent();
        }

        //모든 씬에서 사용이 가능하도록 조건을 마지막에 줌
        TouchUpEvent();
    }

    void TouchDownEvent()
    {
        if (Input.touchCount > 0)
        {
            var touch = Input.GetTouch(0);
            
            if (touch.phase == TouchPhase.Began)
            {
                this.moveUpdateTimeTick = 0f;
                ShowTouchDownParticleEffect(touch.position);
                ShowTouchMoveParticleEffect(touch.position);
            }
        }
    }

    void TouchMoveEvent()
    {
        if (Input.touchCount > 0)
        {
            var touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Moved)
            {
                // At 60 frames per second deltaTime is about 0.0167. The first moved frame leaves
                // 0.0167, the second reaches 0.033 and moves the trail, so it follows about every
                // second frame.
                this.moveUpdateTimeTick += Time.deltaTime;

                if (this.moveUpdateTimeTick >= this.moveUpdateTimeInterval)
                {
                    ShowTouchMoveParticleEffect(touch.position);
                    this.moveUpdateTimeTick = 0f;
                }
            }
            else if (touch.phase == TouchPhase.Stationary)
            {
                StopTouchMoveParticleEffect();
                this.moveUpdateTimeTick = 0f;
            }
        }
    }
    
    void TouchUpEvent()
    {
        if (Input.touchCount > 0)
        {
            var touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended)
            {
                StopTouchMoveParticleEffect();
            }
        }
    }

    void ShowTouchDownParticleEffect( Vector3 screenPosition )
    {
        Vector3 worldPosition = this.mainCamera.ScreenToWorldPoint(screenPosition);
        
        // Turning the object off and on restarts the burst even while one is still playing, and a
        // new seed makes each burst differ.
        this.touchDownParticleSystem.gameObject.SetActive(false);
        this.touchDownParticleSystem.gameObject.SetActive(true);
        this.touchDownParticleSystem.transform.localPosition = worldPosition;
        this.touchDownParticleSystem.randomSeed = (uint)AL.Util.RandInt();
        this.touchDownParticleSystem.Play();
    }

    void ShowTouchMoveParticleEffect(Vector3 screenPosition)
    {
        Vector3 worldPosition = this.mainCamera.ScreenToWorldPoint(screenPosition);
        
        this.touchMoveParticleSystem.gameObject.SetActive(true);
        this.touchMoveParticleSystem.transform.localPosition = worldPosition;
        this.touchMoveParticleSystem.Play();
    }
    
    void StopTouchMoveParticleEffect()
    {
        this.touchMoveParticleSystem.gameObject.SetActive(false);
    }
}
