/*
 * Turns NGUI touch data into camera gestures. TouchChanged records a touch id, clears all the
 * shared outputs, and refills them as pinch, pitch and turn for two tracked touches or as pan for
 * one, then returns 2, 1 or 0. TouchRemoved must be called when a touch ends; otherwise the id
 * stays tracked and the count used by later calls is wrong. With three or more tracked ids every
 * output stays zero.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Detect NGUI UICamera.Input for move camera
/// </summary> 
public class DetectNGUIInputForCamera{
	const float pinchTurnRatio=Mathf.PI/2;
	const float minTurnAngle=0f;
	const float pinchRatio=1f;
	const float minPinchDistance=0f;
	const float panRatio=1f;
	const float minPanDistance=0f;

	public static float turnAngleDelta = 0.0f;
	public static float turnAngle      = 0.0f;
	public static float pinchDistanceDelta = 0.0f;
	public static float pinchDistance = 0.0f;
    public static float pinchPercentDelta = 0.0f;

    public static float pitchDistanceDelta = 0.0f;

    /// <summary>
    /// Touch ids in the order they were first seen; the first two entries drive the two-finger
    /// gestures.
    /// </summary>
    static List<int> mTouchs = new List<int>();

	//touch
    public static Vector2 movePercentDelta;

    public static int TouchChanged(int touchID)
    {
        if (!mTouchs.Contains(touchID))
            mTouchs.Add(touchID);
        
        pinchDistance = pinchDistanceDelta = 0f;
        pinchPercentDelta = 0f;
        turnAngle = turnAngleDelta = 0.0f;
        movePercentDelta.Set(0f, 0f);
        pitchDistanceDelta = 0f;

        //Turn Pinch
        if (mTouchs.Count == 2)
        {
            
            UICamera.MouseOrTouch touch1 = UICamera.GetTouch(mTouchs[0]);
            UICamera.MouseOrTouch touch2 = UICamera.GetTouch(mTouchs[1]);

            float dotAngle = Vector2.Angle(touch1.delta.normalized, touch2.delta.normalized);

            //Pinch
            pinchDistance = (touch1.pos - touch2.pos).magnitude;
            // This is the distance between the positions one delta earlier. Fingers now at (0,0)
            // and (100,0) that each moved 10 outward give 100 now and 80 before, so the delta is
            // 20 and the percent is 0.25. The percent stays zero when the earlier distance is
            // zero.
            float prevDist = (touch1.pos - touch1.delta - (touch2.pos - touch2.delta)).magnitude;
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
            if (dotAngle <= 45)
            {
                // Runs when both fingers move within 45 degrees of the same direction; pitch is
                // their average vertical movement. The turn below is computed in either case.
                pitchDistanceDelta = (touch1.delta.y + touch2.delta.y) / 2;
            }

            //Turn Angln
            turnAngle = Angle(touch1.pos, touch2.pos);
            float prevDir = Angle(touch1.pos - touch1.delta, touch2.pos - touch2.delta);
            // Signed shortest change between the two line directions, within -180 to 180 degrees,
            // then scaled by pi/2.
            turnAngleDelta = Mathf.DeltaAngle(prevDir, turnAngle);
            if (Mathf.Abs(turnAngleDelta) > 0f)
            {
                turnAngleDelta *= pinchTurnRatio;
            }
            else
            {
                turnAngle = turnAngleDelta = 0.0f;
            }


            return 2;
        }
        //Move
        else if (mTouchs.Count == 1)
        {
            
            UICamera.MouseOrTouch touch1 = UICamera.GetTouch(mTouchs[0]);

            // With one finger the fields mean other things: turnAngleDelta is the raw horizontal
            // pixel delta, pinchDistanceDelta is set to 1, and pinchPercentDelta is the vertical
            // delta divided by 100.
            turnAngleDelta = touch1.delta.x;
            
            pinchDistanceDelta = 1;
            pinchPercentDelta = touch1.delta.y / 100f;

            movePercentDelta = touch1.delta;
            // Both axes are divided by screen height, so a 54 pixel drag on a screen 1080 pixels
            // tall gives 0.05.
            movePercentDelta.x /= Screen.height;
            movePercentDelta.y /= Screen.height;

            return 1;
        }
       
        return 0;
        
        
    }

    public static void TouchRemoved(int touchID)
    {
        mTouchs.Remove(touchID);
    }

    /// <summary>
    /// Returns the direction from pos1 to pos2 in degrees, from 0 up to 360, measured from the
    /// positive x axis. The cross product's z equals minus the y of from, so a downward vector
    /// (0,-1) gives 360 minus 90, which is 270.
    /// </summary>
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
