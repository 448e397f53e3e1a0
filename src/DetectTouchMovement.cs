/*
 * Polls Unity input on each call and writes camera gestures into static fields. Every Calculate
 * clears those fields first, so it should run each frame before they are read. Two touches give
 * pinch and then either pitch or turn, and one touch gives pan measured from a stored last
 * position. With any other touch count the mouse stands in: a left drag pans, the scroll wheel
 * pinches, and the right button held with LeftShift or LeftAlt turns or pitches.
 */
using UnityEngine;

public class DetectTouchMovement {
	const float pinchTurnRatio=Mathf.PI/2;
	const float minTurnAngle=0.0f;
	const float pinchRatio=1;
	const float minPinchDistance=0f;
	const float panRatio=1f;
	const float minPanDistance=0f;
	public static float turnAngleDelta = 0.0f;
	public static float turnAngle      = 0.0f;
	public static float pinchDistanceDelta = 0.0f;
    public static float pinchDistance = 0.0f;
    public static float pinchPercentDelta = 0.0f;

    public static float pitchDistanceDelta = 0.0f;

    public static Vector2 movePercentDelta;

    /// <summary>
    /// Last pointer position, shared by the touch path and the mouse path. In the touch path a zero
    /// vector means there is no baseline, so the first Moved frame after it only records the
    /// position.
    /// </summary>
    static Vector2 lastmousePosition;
    static bool mouseIsDown = false;

    public static void Calculate()
    {
		pinchDistance = pinchDistanceDelta = 0f;
        pinchPercentDelta = 0f;
        turnAngle = turnAngleDelta = 0.0f;
        movePercentDelta.Set(0f, 0f);
        pitchDistanceDelta = 0f;

        //Turn Pinch
        if (Input.touchCount == 2)
        {
            
            Touch touch1 = Input.touches[0];
            Touch touch2 = Input.touches[1];

            // On frames where neither touch moved, nothing is computed and every output stays
            // zero.
            if (touch1.phase == TouchPhase.Moved || touch2.phase == TouchPhase.Moved)
            {
                //Pinch
                pinchDistance = (touch1.position - touch2.position).magnitude;
                float prevDist = (touch1.position - touch1.deltaPosition - (touch2.position - touch2.deltaPosition)).magnitude;
                pinchDistanceDelta = pinchDistance - prevDist;
                if (prevDist > 0f) pinchPercentDelta = pinchDistanceDelta / prevDist;

                if (Mathf.Abs(pinchDistanceDelta) > 0f)
                {
                    pinchDistanceDelta *= pinchRatio;
                }
                else
                {
                    pinchDistance = pinchDistanceDelta = 0f;
                }

                //Pich
                if (Vector2.Angle(touch1.deltaPosition.normalized, touch2.deltaPosition.normalized) <= 45)
                {
                    // Pitch and turn exclude each other here: fingers moving in similar directions
                    // pitch, and a wider angle between them turns.
                    pitchDistanceDelta = (touch1.deltaPosition.y + touch2.deltaPosition.y)/2 ;
                }
                else //Turn Angln
                {
                    turnAngle = Angle(touch1.position, touch2.position);
                    float prevDir = Angle(touch1.position - touch1.deltaPosition, touch2.position - touch2.deltaPosition);
                    turnAngleDelta = Mathf.DeltaAngle(prevDir, turnAngle);
                    if (Mathf.Abs(turnAngleDelta) > 0f)
                    {
                        turnAngleDelta *= pinchTurnRatio;
                    }
                    else
                    {
                        turnAngle = turnAngleDelta = 0.0f;
                    }
                }
            }
        }
            //Move
        else if (Input.touchCount == 1)
        {
            
            Touch touch = Input.touches[0];
            
            if (touch.phase == TouchPhase.Began)
            {
                lastmousePosition = touch.position;
            }
            else if (touch.phase == TouchPhase.Moved)
            {
                if (lastmousePosition.x != 0 || lastmousePosition.y != 0)
                {
                    
                    movePercentDelta = touch.position - lastmousePosition;
                    // filter out-ranged touch
                    if (Mathf.Abs(movePercentDelta.x / touch.deltaPosition.x) > 60 || Mathf.Abs(movePercentDelta.y / touch.deltaPosition.y) > 60)
                    {
                        // Discards the move when the displacement is more than 60 times this
                        // frame's delta on either axis; for example, a delta of 2 with a
                        // displacement of 150 gives 75. A zero delta with a nonzero displacement
                        // divides to infinity and is also discarded, while 0/0 gives NaN, which
                        // fails the test and lets the move through.
                        movePercentDelta.Set(0f, 0f);
                    }
                    else
                    {
                        movePercentDelta.x /= Screen.height;
                        movePercentDelta.y /= Screen.height;
                    }
                }
                
                // Updated even when the move was discarded, so the next frame measures from here.
                lastmousePosition = touch.position;
            }
            else if (touch.phase == TouchPhase.Ended)
            {
                lastmousePosition.Set(0f, 0f);

            }
        }
        else
        {
            if (Input.GetMouseButtonDown(0))
            {
                mouseIsDown = true;
                // Set on the press frame, so the drag computed just below is zero on that frame.
                lastmousePosition = Input.mousePosition;
            }

            if (mouseIsDown)
            {
                Vector2 thisPosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

                movePercentDelta = thisPosition - lastmousePosition;
                movePercentDelta.x /= Screen.height;
                movePercentDelta.y /= Screen.height;

                lastmousePosition = thisPosition;

            }
            if (Input.GetMouseButtonUp(0))
            {
                mouseIsDown = false;
            }

			if (Input.GetAxis ("Mouse ScrollWheel") != 0) {
				// pinchDistanceDelta only marks that a zoom happened; the zoom amount is the wheel
				// axis value in pinchPercentDelta.
				pinchDistanceDelta = 1;
				pinchPercentDelta = Input.GetAxis ("Mouse ScrollWheel");
			}

            if (Input.GetKey(KeyCode.LeftShift) && Input.GetMouseButton(1))
            {
                // Mouse X scaled by 10 here, and Mouse Y scaled by 2 below, are in input axis
                // units, not pixels or degrees.
                turnAngleDelta = Input.GetAxis("Mouse X") * 10;
            }
            if (Input.GetKey(KeyCode.LeftAlt) && Input.GetMouseButton (1))
            {
                pitchDistanceDelta = Input.GetAxis("Mouse Y") * 2;
            }

        }
    }

    static float Angle(Vector2 pos1, Vector2 pos2)
    {
        Vector2 from = pos2 - pos1;
        Vector2 to = new Vector2(1.0f, 0.0f); //horizontal line from touch1 to left

        float result = Vector2.Angle(from, to);
        //Or 360 - result if the touch2 is over the 0-180 line
        Vector3 cross = Vector3.Cross(from, to);

        if (cross.z > 0)
            result = 360f - result;

        return result;
    }
}
