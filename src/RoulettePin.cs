/*
 * Swings a box back and forth after StartPin, using a state machine that advances once per Update.
 * Start loads fixed tuning values. The box then rotates positive until localRotation.z exceeds
 * max, back below min, negative below -max, and forward above min. At each turn the power drops by
 * minusAxellPower and both thresholds are divided by 1.3, so each swing is smaller. The Stop state
 * allows one extra cycle while pinCount is 0, then moves to RealStop. The thresholds compare the
 * quaternion's z component, not an angle in degrees.
 */
using UnityEngine;



public class RoulettePin : MonoBehaviour {

    [SerializeField]
    GameObject box;
    [SerializeField]
    float currentPower;
    [SerializeField]
    int pinCount;
    [SerializeField]
    

    bool touchFlag;
    [SerializeField]
    float max = 0.02f;
    [SerializeField]
    float min = 0.01f;
    [SerializeField]
    float StartPower = 0.3f;
    [SerializeField]
    float minusAxellPower = 1f;
    enum State
    {
        Start,
        Up_Up,
        Up_Down,
        Down_Down,
        Down_Up,
        Stop,
        RealStop
    }


    /// <summary>
    /// The pin begins in RealStop with touchFlag false, so Update does nothing until StartPin is
    /// called.
    /// </summary>
    State state = State.RealStop;


    public void StartPin()
    {
        pinCount = 0;
        state = State.Start;
        touchFlag = true;
    }

	// Update is called once per frame
	void Update () {

        
        if (state == State.Start)
        {
            
            // These assignments replace the serialized max, min, StartPower and minusAxellPower,
            // so Inspector values for them have no effect once a spin starts.
            max = 0.35f;
            min = 0.01f;
            StartPower = 25f;
            minusAxellPower = 1f;
            currentPower = 0f;
            currentPower = StartPower;
            state = State.Up_Up;
            
        }
        else if(state == State.Up_Up)
        {
            // Rotate is applied per frame in degrees, so the swing speed depends on the frame
            // rate.
            box.transform.Rotate(new Vector3(0.0f, 0.0f, currentPower), Space.World);
            if(box.transform.localRotation.z > max)
            {
                state = State.Up_Down;
                // On the first turn, max becomes 0.35/1.3 ≈ 0.269 and min becomes 0.01/1.3 ≈
                // 0.0077, and the power is reset to 8.
                max = max / 1.3f;
                min = min / 1.3f;
                currentPower = 8f;
            }
            
        }
        else if(state == State.Up_Down)
        {
            box.transform.Rotate(new Vector3(0.0f, 0.0f, -currentPower), Space.World);
            if ((box.transform.localRotation.z < min))
            {
                state = State.Down_Up;
                // Each later turn subtracts minusAxellPower, so 8 becomes 7, then 6, and so on.
                currentPower -= minusAxellPower;
                max = max / 1.3f;
                min = min / 1.3f;
            }
        }
        else if (state == State.Down_Up)
        {
            box.transform.Rotate(new Vector3(0.0f, 0.0f, -currentPower), Space.World);
            if ((box.transform.localRotation.z < -max))
            {
                state = State.Down_Down;
                currentPower -= minusAxellPower;
                max = max / 1.3f;
                min = min / 1.3f;
            }
        }
        else if (state == State.Down_Down)
        {
            box.transform.Rotate(new Vector3(0.0f, 0.0f, currentPower), Space.World);
            if ((box.transform.localRotation.z > min))
            {
                state = State.Stop;
                currentPower -= minusAxellPower;
                max = max / 1.3f;
                min = min / 1.3f;
            }
            //회전 반복 후 고정
            else if (pinCount > 0)
            {
                if (box.transform.localRotation.z < min)
                {
                    state = State.RealStop;
                }
                
            }
        }
        else if(state == State.Stop)
        {
           

            // pinCount lets exactly one repeat of the up/down cycle run before the final stop.
            if (pinCount == 0)
            {
                state = State.Up_Up;
                currentPower -= minusAxellPower;
                max = max / 1.3f;
                min = min / 1.3f;
                pinCount++;
            }
            else
            {
                state = State.RealStop;
            } 
        }
        else if(state == State.RealStop)
        {
            if (!touchFlag)
            {
                return;
            }

            // While z is negative, the box is rotated 3 degrees per frame; once z is zero or
            // positive, it stays still.
            if (box.transform.localRotation.z < 0f)
            {
                currentPower = 3f;
            }
            else
            {
                currentPower = 0f;
            }

            box.transform.Rotate(new Vector3(0.0f, 0.0f, currentPower), Space.World);
        }

        
	}
}
