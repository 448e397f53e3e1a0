/*
 * Keeps two tracked transforms framed from a three-level rig: yaw turns this object, pitch turns
 * its first child, and the Camera found under that child is moved along its local y. Each
 * LateUpdate pads both targets apart by 300 units and blends from their last positions for about
 * three seconds after a target is set. It then centres the rig between them, derives the camera
 * distance from their spread, yaw and pitch, derives the field of view, and aims at a weighted
 * centre. Drags change yaw or pitch through OnMapDrag.
 */
using UnityEngine;

public class BattleCamera : MonoBehaviour
{
    /// <summary>
    /// Set in OnEnable and cleared in OnDisable, so disabling any instance clears it, even if
    /// another one is enabled.
    /// </summary>
    public static BattleCamera lastInst = null;

    // 左边的物件
    public Transform LeftObject;

    // 右边的物件
    public Transform RightObject;

    // 差值参数
    private float t; 

    // 俯仰角
    private float mPitch;
    // 俯仰角最小角度
    public float MinPitch = -360;
    // 俯仰角最大角度
    public float MaxPitch = 360;

    private float mYaw;           // 是水平转角
    private float mFov;           // 视野角度

    // 记录上一次摄象机所在的坐标
    Vector3 LeftLastPosition = Vector3.zero;
    /// <summary>
    /// Blend start points: seeded from a new target only when that side had none, then overwritten
    /// every LateUpdate with the padded, blended positions.
    /// </summary>
    Vector3 RightLastPosition = Vector3.zero;

    // 俯仰节点
    Transform mPitchNode;

    // 摄象机组件
    Camera mCamera;

    
    // Setter and getter
    public float Pitch {
        get { return mPitch; }
        // With the default range of -360 to 360 the clamp only bites outside a full turn; it needs
        // mPitchNode, so it cannot be used before Awake.
        set {
            mPitch = value;
            if (mPitch > MaxPitch){
                mPitch = MaxPitch;
            }else if (mPitch < MinPitch){
                mPitch = MinPitch;
            }

            // Only the pitch node tilts; LookAt in LateUpdate later overrides the camera's own
            // rotation, so pitch mostly moves where the camera sits.
            mPitchNode.transform.localRotation = Quaternion.AngleAxis (mPitch, Vector3.right);
        }
    }

    public float Yaw {
        get { return mYaw; }
        set {
            mYaw = value;
            
            // Not wrapped or clamped; LateUpdate reduces it with Mathf.Abs(Yaw % 360).
            transform.localRotation = Quaternion.AngleAxis(mYaw, Vector3.up);
        }
    }

    /// <summary>
    /// Distance is the camera's local y under the pitched node, so it points along the node's
    /// tilted up axis.
    /// </summary>
    public float Far {
        get { return mCamera.transform.localPosition.y; }
        set {
            Vector3 pos = mCamera.transform.localPosition;
            pos.y = value;
            mCamera.transform.localPosition = pos;
        }
    }
    
    string debugInfo = string.Empty;
    void OnTestHover(GameObject go, bool isOver) {
        if (isOver)
            debugInfo = go.name;
    }

    void OnEnable()
    {
        lastInst = this;

        // Paired with the removal in OnDisable so the handler is registered only while enabled.
        UICamera.onPress+=OnGlobalPress;
    }

    void OnDisable()
    {
        lastInst = null;

        UICamera.onPress -= OnGlobalPress;
    }

    void Awake ()
    {
        // 抽取出相机的父节点,便于后续相机俯仰角的微调
        mPitchNode = transform.GetChild (0);
        // 获取摄象机组件
        mCamera = mPitchNode.GetComponentInChildren<Camera>();
        
        // mPitchNode and mCamera must be assigned first because the Pitch and Far setters use
        // them.
        Pitch = -75;   // 初始俯仰角为 75 度角
        Far = 5000;    // 初始缩放距离是 5000 米

        Yaw = 70;      // 先默认地图的从上往下看的时候，屏幕向上，应该是正东（屏幕内的向上代表的方向永远是iOS的正东方）
        // mFov stays 45; LateUpdate uses it for the distance even after it overwrites fieldOfView.
        mFov = 45;     // 摄象机视野比较大
        mCamera.fieldOfView = mFov;
    }

    void OnGlobalPress(GameObject go, bool pressed)
    {
        // Only a release is forwarded.
        if (!pressed)
        {
            // 松开手指重新检测NGUI的Input事件
            DetectNGUIInputForCamera.TouchRemoved(UICamera.currentTouchID);
        }
    }


    public void SetLeftObject(Transform tr)
    {
        // With no previous target the blend starts at the new target's own x,y instead of the
        // origin; replacing a target keeps last frame's position as the start.
        if (!LeftObject)
        {
            LeftLastPosition = new Vector3(tr.position.x, tr.position.y, 0);
        }

        LeftObject = tr;

        // Restarts the blend for both sides, not just the left one.
        t = 0;
    }

    public void SetRightObject(Transform tr)
    {
        if (!RightObject)
        {
            RightLastPosition = new Vector3(tr.position.x, tr.position.y, 0);
         
        }
 
        RightObject = tr;
        
        t = 0;
    }

    Vector3 closestPointToPlane(Vector3 point, Rect Plane, out bool isInside)
    {
        Vector3 closetPoint = Vector3.zero;
        Vector3 moveVector = Vector3.zero;
        bool xInRange = true;
        bool yInRange = true;
        isInside = false;

        //first check x coord
        closetPoint.x = point.x;
        if (closetPoint.x < Plane.min.x) {
            closetPoint.x = Plane.min.x;
            
            xInRange = false;
        }
        if (closetPoint.x > Plane.max.x) {
            closetPoint.x = Plane.max.x;
           
            xInRange = false;
        }

        //then the y coord
        closetPoint.y = point.y;
        if (closetPoint.y < Plane.min.y) {
            closetPoint.y = Plane.min.y;
          
            yInRange = false;
        }
        if (closetPoint.y > Plane.max.y) {
            closetPoint.y = Plane.max.y;
          
            yInRange = false;
        }

        if (xInRange && yInRange) {
            //this point is inside the plane, so we need to choose a closer plane
            isInside = true;
            float sizeChoose = Mathf.Min(Plane.width, Plane.height)/2;
            if (closetPoint.x < Plane.min.x + sizeChoose) {
                
                float disx = Plane.max.y - closetPoint.x;
                
                if (closetPoint.y < closetPoint.x) {
                  
                    closetPoint.y = Plane.min.y;
                } else if (closetPoint.y > disx) {
                  
                    closetPoint.y = Plane.max.y;
                } else {
                    closetPoint.x = Plane.min.x;
                }
            } else if (closetPoint.x > Plane.max.x - sizeChoose) {
                float disx = Plane.max.x - closetPoint.x;
                float disy = Plane.max.y - closetPoint.x;
                
                
                if (closetPoint.y < disx) {
                  
                    closetPoint.y = Plane.max.y;
                } else if (closetPoint.y > disy) {
                  
                    closetPoint.y = Plane.max.y;
                } else {
                    closetPoint.x = Plane.max.x;
                }
            } else if (closetPoint.y < Plane.min.y + sizeChoose) {
                if (closetPoint.x < closetPoint.y) {
                   
                    closetPoint.x = Plane.min.x;
                } else {
                    closetPoint.y = Plane.min.y;
                }
            } else if (closetPoint.y > Plane.max.y - sizeChoose) {
                float disy = Plane.max.y - closetPoint.y;
                
                if (closetPoint.x < disy) {
                   
                    closetPoint.x = Plane.max.x;
                } else {
                    closetPoint.y = Plane.max.y;
                }
            }
        }

        moveVector.x = closetPoint.x;
        moveVector.y = closetPoint.y;

        return moveVector;
    }

    /// <summary>
    /// Vector3.Angle returns 0 to 180, so the modulo only folds 180 to 0; e.g. a difference of
    /// (1,1,0) gives 45 and counts as horizontal, while (0,1,0) gives 90 and does not.
    /// </summary>
    bool IsHorizontalLine(Vector3 p1, Vector3 p2)
    {
        Vector3 direction = p1 - p2;

        direction.Normalize ();

        float angle = Vector3.Angle (direction, Vector3.right);

        float tmpAngle = Mathf.Abs (angle % 180);

        if (tmpAngle > 45 && tmpAngle <= 135)
            return false;

        return true;

    }

    /* Update the camera */
    void LateUpdate ()
    {
        // if one of the two main target is missing, don't update camera
        if(!LeftObject || !RightObject) return;


        // 摄象机临时位置
        Vector3 vecLeft = new Vector3 (LeftObject.position.x, LeftObject.position.y, 0);
        Vector3 vecRight = new Vector3 (RightObject.position.x, RightObject.position.y, 0);

        // Pushes each end 300 units outward along the line, e.g. (0,0) and (1000,0) become
        // (-300,0) and (1300,0); coincident targets get no padding.
        vecLeft += (vecLeft - vecRight).normalized * 300;
        vecRight += (vecRight - vecLeft).normalized * 300;

        if (t < 1) {
            // About three seconds to reach t = 1; because the start points become this frame's
            // result, the motion eases out instead of moving linearly.
            t += Time.deltaTime / 3f;
            vecLeft = Vector3.Lerp(LeftLastPosition, vecLeft, t);
            vecRight = Vector3.Lerp(RightLastPosition, vecRight, t);
                
        } else {
            // Once t has passed 1 the padded targets are used directly.
            t = 1;
        }

        // Midpoint, with z forced to 0.
        transform.position = vecLeft + (vecRight - vecLeft) / 2;

        // 获取俩 Player 之间的屏幕坐标的差距
        float length = (vecRight - vecLeft).magnitude;
        
        // 计算摄象机的拉出
        float far1 = length / 2 / mCamera.aspect / Mathf.Tan (1f / 360 * mFov * Mathf.PI);
        // The first term divides half the spread by the aspect and by tan of half mFov. With a
        // spread of 1600, aspect 1.6 and 45 degrees it gives 500 / 0.414 ≈ 1207.
        float far2 = length;

        // 使用三角函数，获取摄象机无角旋转度数下的拉出距离
        float minfar = Mathf.Min (far1, far2) / 2;
        float maxfar = Mathf.Max (far1, far2) / 2;

        float radian = Mathf.Abs (Yaw % 360) * Mathf.PI / 180;
        // Yaw 70 gives maxwid = 800 · cos 70° ≈ 274 and minwid = 603.5 · sin 70° ≈ 567, using the
        // halves 800 and 603.5 of the two terms.
        float maxwid = maxfar * Mathf.Cos (radian);
        float minwid = minfar * Mathf.Sin (radian);
        
        // Pitch -75 gives tan(37.5°) ≈ 0.767, so newfar1 ≈ 800 · 0.767 · 2 ≈ 1228. The vector
        // length is then ≈ 1380, which replaces the 5000 set in Awake.
        float newfar1 = maxfar * Mathf.Tan(1f / 360 * Mathf.Abs (Pitch % 90) * Mathf.PI) * 2;
        Vector3 farVector = new Vector3 (maxwid, newfar1, minwid);

        Far = farVector.magnitude;

        // ---------------------------------------------------------------------------------

        // 使用三角函数，调整 FOV 来调整画面的流畅度和画面贴边的质量
        float halfAspect = mCamera.aspect / 2f;
        float halfHeight = 1 / 2f;

        float radian2 = Mathf.Abs (Yaw % 360) * Mathf.PI / 180;

        float yawWidth = halfAspect * Mathf.Cos (radian2);
        float yawHeight = halfHeight * Mathf.Sin (radian2);
        float fovDivisor = new Vector3 (yawWidth, 0, yawHeight).magnitude * 2;
        // This is 3*fovDivisor - 2. At yaw 0 with aspect 1.78, fovDivisor goes 1.78 → 3.33 and is
        // then capped to 1.78. At yaw 90 it is 1.
        fovDivisor = fovDivisor + (fovDivisor - 1) * 2;

        if (fovDivisor > mCamera.aspect)
            fovDivisor = mCamera.aspect;

        // 计算出两个坐标的射线和相机方向的射线的夹角，并平分
        float fov = (Vector3.Angle(vecLeft - mCamera.transform.position, vecRight - mCamera.transform.position) ) / fovDivisor;
            // The angle between the rays to both ends, divided by fovDivisor, never drops below 25
            // degrees.
            if(fov < 25){
                fov = 25;
            }
            // Only the Camera is changed; mFov is left as it was.
            mCamera.fieldOfView = fov;

        // ---------------------------------------------------------------------------------

        // 重新看向中心（两个坐标的中心）
        float fLeftDis = Vector3.Distance(mCamera.transform.position, vecLeft);
        float fRightDis = Vector3.Distance(mCamera.transform.position, vecRight);
        // Share of the left distance, so the aim point moves toward the nearer target; e.g. 1000
        // and 3000 give 0.25, a quarter of the way from left. Equal distances give the midpoint.
        float fLRPor = fLeftDis / (fRightDis + fLeftDis);
        
        Vector3 vecCenter = vecLeft + (vecRight - vecLeft) * fLRPor;
        
        mCamera.transform.LookAt (vecCenter);

        // ------------------------------------------------------------
        LeftLastPosition = vecLeft;
        // Stores the blended, padded positions, which the next blend starts from.
        RightLastPosition = vecRight;

    }


    public void OnMapDrag ()
    {
        int touchState = DetectNGUIInputForCamera.TouchChanged(UICamera.currentTouchID);
        
        // State 2 drives pitch by half the pitch delta; any other value turns yaw by half the turn
        // delta.
        if (touchState == 2)
        {
            Pitch += DetectNGUIInputForCamera.pitchDistanceDelta/2;
        }
        else
        {
            Yaw += DetectNGUIInputForCamera.turnAngleDelta * 0.5f;
        }
    }
    
}
