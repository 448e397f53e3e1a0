/*
 * Points an on-screen arrow widget at one tracked target, which static SetTarget chooses and Lua
 * reaches through ShowArrow and HideArrow. Each frame Update shows or hides the widget's children
 * and refreshes the height-based scale. It then places the widget with either the building logic
 * or the UI logic. The building logic works on world or UI objects and pins the widget to the
 * screen edge when the target is off-screen. The UI logic tries slots beside a target widget until
 * one fits. The target, the visibility flag and the last instance are static, so one arrow serves
 * the whole scene. SetArrow turns the sprite using direction codes 1 to 4, where 1 puts the arrow
 * above the widget, 2 below, 3 on the left and 4 on the right.
 */
using UnityEngine;
using System;
using UniLua;

public class Arrow : MonoBehaviour {

    //last instance
    static Arrow mInst = null;
    public UILabel Label;
    /// <summary>
    /// Shared by all instances and written only by SetTarget. Setting it to null hides the arrow on
    /// the next Update.
    /// </summary>
    static GameObject target = null; //ターゲットオブジェクト
    /// <summary>
    /// Chooses between SetBuildingArrow and SetUIArrow in Update. It is only updated when SetTarget
    /// receives a non-null object.
    /// </summary>
    static bool isBuild = false;

    Transform mTrans;   //Arrow
    /// <summary>
    /// Screen pixels per design unit, recomputed each frame by GetRate. It converts widget and
    /// arrow sizes from their design sizes into screen pixels.
    /// </summary>
    Vector2 rate;       //基準サイズ比と現在サイズ比

    /// <summary>
    /// Tracks whether the children are currently active, so SetVisible toggles them only when the
    /// state changes.
    /// </summary>
    protected static bool mIsVisible;
    public static UISprite arrowSprite;
    protected Vector2 goSize;

	public UISprite ArrowSprite = null;
    public GameObject hideWhenShow = null;
    GameObject mParent = null;

    protected static Vector2 target_size;

    /// <summary>
    /// Set by SetTarget to the camera that renders the target's layer. SetUIArrow uses it to turn
    /// its screen position back into world space.
    /// </summary>
    public static Camera gameCamera;
    public Camera uiCamera;

    public bool showText;

    void Awake()
    {
        // SetTarget dereferences mInst, so calling it with a non-null object before any Arrow has
        // awoken throws a NullReferenceException.
        mInst = this;
        mParent = gameObject.transform.parent.gameObject;
        mTrans = transform;
        arrowSprite = ArrowSprite;
        mIsVisible = false;
        // Every child starts inactive, matching mIsVisible = false, so the first SetVisible(true)
        // really activates them.
        for (int i = 0, imax = mTrans.childCount; i < imax; ++i)
            NGUITools.SetActive(mTrans.GetChild(i).gameObject, mIsVisible);

        if ( mIsVisible)
            Label.transform.parent.gameObject.SetActive( showText );
    }

    void Start()
    {
        mInst = this;
        // Without an arrow sprite the component disables itself, so Update and all placement logic
        // never run.
        if (arrowSprite != null)
        {
            //初期サイズ取得
            goSize = GetComponent<UIWidget>().localSize;
        }
        else
        {
            Debug.LogError("Expected to have 'target' set to a valid transform", this);
            enabled = false;
        }
    }

    /// <summary>
    /// Arrowの表示状態のセッター
    /// </summary>
    void SetVisible( bool val )
    {
        // The early return avoids calling SetActive on every child each frame.
        if (mIsVisible == val)
            return;

        mIsVisible = val;
        for (int i = 0, imax = mTrans.childCount; i < imax; ++i)
            NGUITools.SetActive(mTrans.GetChild(i).gameObject, val);
        // The label's parent is shown only when SetTarget supplied non-empty text.
        if (mIsVisible)
            Label.transform.parent.gameObject.SetActive(showText);
    }

    /// <summary>
    /// 毎フレームの処理
    /// </summary>
    void Update()
    {
        // ターゲットが存在するとき
        if (target != null)
        {

            // An active hideWhenShow object suppresses the arrow even while a target is set.
            if (hideWhenShow && hideWhenShow.activeSelf)
            {
                SetVisible(false);
                return;
            }

            // Recomputed every frame so a resolution change takes effect immediately.
            rate = GetRate(Screen.width, Screen.height);

            SetVisible(true);
            //target が建物のとき
            //矢印のUIの種類によって関数を切り替える
            if (isBuild)
            {
                SetBuildingArrow();
            }
            else
            {
                SetUIArrow();
            }
        }
        else
        {
            SetVisible(false);
        }
    }

    /// <summary>
    /// Places the widget for a target that may be anywhere. An off-screen target gets an arrow
    /// pinned to the screen edge and rotated toward it. An on-screen target gets the widget offset
    /// above or below it, with the arrow on the side facing the target.
    /// </summary>
    void SetBuildingArrow()
    {
        //Arrowsprite のポジションを取得
        Vector2 arrow_local_size = arrowSprite.localSize;
        Vector3 world_tpos = target.transform.position;
        Camera cam;
        // Targets that are NGUI widgets are projected with the UI camera, and everything else with
        // the main camera.
        if (target.GetComponent<UIWidget>() )
        {
            cam = uiCamera;
        }
        else
        {
            cam = Camera.main;
        }

        float widget_w = GetComponent<UIWidget>().localSize.x;
        float widget_h = GetComponent<UIWidget>().localSize.y;
        // The sprite's longer side is used as its extent in every direction.
        float arrow_size = arrow_local_size.x > arrow_local_size.y ? arrow_local_size.x : arrow_local_size.y;
        Vector3 viewport_pos = cam.WorldToViewportPoint(world_tpos);
        // BuildOutOfScreen returns 0 while the viewport point lies inside 0..1 on both axes, and 1
        // to 4 otherwise.
        int dirct = 0;
        // 画面外に出た場合
        if ((dirct = BuildOutOfScreen(viewport_pos)) != 0)
        {
            // This moves the origin to the screen center, so Atan2(x, y) gives the angle measured
            // from straight up. For example, a viewport point of (1.5, 0.5) becomes (1, 0), so the
            // angle is π/2 and the sprite rotates by -90°.
            viewport_pos.x -= 0.5f;
            viewport_pos.y -= 0.5f;
            viewport_pos.z = 0f;
            float angle = Mathf.Atan2(viewport_pos.x, viewport_pos.y);
            arrowSprite.transform.localRotation = Quaternion.Euler(0, 0, -angle * Mathf.Rad2Deg);

            // Projects the direction onto a circle of radius 0.5 around the center, which touches
            // the edges only at their midpoints. For the π/2 example this gives (1, 0.5), the
            // middle of the right edge, while diagonal directions land short of the corners.
            viewport_pos.x = 0.5f * Mathf.Sin(angle) + 0.5f;
            viewport_pos.y = 0.5f * Mathf.Cos(angle) + 0.5f;
            viewport_pos.z = 0f;

            Vector3 edge_screen_pos = uiCamera.ViewportToScreenPoint(viewport_pos);
            SetArrow(dirct, arrow_size, widget_h, widget_w);

            // SetToScreenPos pulls the edge point inward by half the widget plus the arrow, so the
            // whole widget stays visible.
            transform.position = uiCamera.ScreenToWorldPoint(SetToScreenPos(edge_screen_pos, widget_w * rate.x, widget_h * rate.y, arrow_size * rate.x, dirct));
        }
        // 画面内

        else
        {
            Vector3 screen_tpos = cam.WorldToScreenPoint(world_tpos);
            screen_tpos.z = 0f;
            Vector3 screen_center = new Vector3(Screen.width / 2, Screen.height / 2, 0);
            float angle = Mathf.Atan2(screen_tpos.x - screen_center.x, Screen.height - screen_tpos.y - screen_center.y) * Mathf.Rad2Deg + 180;
            if (angle < 0) angle += 360;

            // With dirct still 0, SetToScreenPos either shifts the widget sideways near a left or
            // right edge or offsets it vertically toward the screen center.
            Vector3 expos = SetToScreenPos(screen_tpos, widget_w * rate.x, widget_h * rate.x, arrow_size * rate.x, dirct);

            int new_dirct = 0;
            Vector3 arrow_pos_Offset = Vector3.zero;
            //ターゲットが画面外に出た場合位置矢印の位置を変更
            if (expos.x != screen_tpos.x || expos.y != screen_tpos.y)
            {
                // If the widget was pushed up (the target is in the lower half), the arrow goes
                // underneath and points down. If it was pushed down, the arrow goes on top. Equal
                // y means a sideways shift, so left or right is chosen from x. For example, with a
                // 1280-pixel screen, target y = 300, scaled widget height 200 and arrow 80, the
                // widget lands at 300 + 100 + 80 = 480, so direction 2 is chosen.
                if ((expos.y - screen_tpos.y) > 0)
                {
                    new_dirct = 2;
                    arrow_pos_Offset.y = -1;
                }
                else if ((expos.y - screen_tpos.y) < 0)
                {
                    new_dirct = 1;
                }
                else if ((expos.x - screen_tpos.x) > 0)
                {
                    new_dirct = 3;
                }
                else if ((expos.x - screen_tpos.x) < 0)
                {
                    new_dirct = 4;
                }
                SetArrow(new_dirct, arrow_size, widget_h, widget_w);
                screen_tpos = expos;
            }
            else
            {
                //画面内にある場合
                int n = SetArrow(1, arrow_size, widget_h, widget_w);
                arrow_pos_Offset.y = 1 * n;
                
            }
            // Uses uiCamera with z = 0 so the widget lands on the UI plane.
            transform.position = uiCamera.ScreenToWorldPoint(screen_tpos);

        }
    }

    /// <summary>
    /// Places the widget next to a UI target. It tries below the target (top), then above (bottom),
    /// then to its right (left), then falls back to its left (right) without checking fit. The
    /// arrow sits on the side facing the target each time.
    /// </summary>
    void SetUIArrow()
    {
        Vector2 arrow_local_size = arrowSprite.localSize;
        Vector3 world_tpos = target.transform.position;
        Vector3 target_pos = uiCamera.WorldToScreenPoint(world_tpos);

        float arrow_size = arrow_local_size.x > arrow_local_size.y ? arrow_local_size.x : arrow_local_size.y;

        float widget_w = GetComponent<UIWidget>().localSize.x;
        float widget_h = GetComponent<UIWidget>().localSize.y;

        Vector3 screen_pos;

        // The target must carry a UIWidget, otherwise this throws.
        Vector2 target_size = target.GetComponent<UIWidget>().localSize;
        // The offset is (arrow + half widget + half target) design units scaled by rate. For
        // example, target y 600, arrow 40, widget height 100, target height 60 and rate 1.5 give
        // 600 - 120 × 1.5 = 420.
        Vector3 top_pos = top(target_pos, arrow_size, widget_h, target_size);
        Vector3 bottom_pos = bottom(target_pos, arrow_size, widget_h, target_size);
        Vector3 left_pos = left(target_pos, arrow_size, widget_w, target_size);
        Vector3 right_pos = right(target_pos, arrow_size, widget_w, target_size);

        // uiのしたに表示
        if (FitsOnScreen(top_pos, widget_h, widget_w))
        {
            SetArrow(1, arrow_size, widget_h, widget_w);
            screen_pos = top_pos;
        }
        // ui の上に表示
        else if (FitsOnScreen(bottom_pos, widget_h, widget_w))
        {
            SetArrow(2, arrow_size, widget_h, widget_w);
            screen_pos = bottom_pos;
        }
        else if (FitsOnScreen(left_pos, widget_h, widget_w))
        {
            SetArrow(3, arrow_size, widget_h, widget_w);
            screen_pos = left_pos;
        }
        else
        {
            SetArrow(4, arrow_size, widget_h, widget_w);
            screen_pos = right_pos;

        }
        // Converts through the camera found for the target's layer, not uiCamera.
        transform.position = gameCamera.ScreenToWorldPoint(screen_pos);
    }
    /// <summary>
    /// 建物用、画面外に出たときに矢印を表示
    /// </summary>
    int BuildOutOfScreen(Vector3 v3Pos)
    {
        // Viewport points inside 0..1 on both axes count as on-screen.
        int dirct = 0;
        if ((0 <= v3Pos.x && 1 >= v3Pos.x) && (0 <= v3Pos.y && 1 >= v3Pos.y))
        {
            return dirct;
        }
        else
        {
            // Tests run in order: above (y ≥ 1 and y > x), below (y < 0 and y < x), left (x < 0),
            // otherwise right. For example, (1.5, 1.2) fails the above test because y < x, so it
            // returns 4.
            if (1 <= v3Pos.y && v3Pos.y > v3Pos.x)
            {
                dirct = 1;
            }
            else if (0 > v3Pos.y && v3Pos.y < v3Pos.x)
            {
                dirct = 2;
            }
            else if (0 > v3Pos.x)
            {
                dirct = 3;
            }
            else
            {
                dirct = 4;
            }
        }
        return dirct;
    }

    /// <summary>
    /// 画面内に収める
    /// </summary>
    Vector3 SetToScreenPos(Vector3 screen_pos, float transf_w, float transf_h, float arrow_w, int dirct)
    {
        // All sizes arriving here are already scaled to screen pixels. The result is the widget
        // center, moved inward so the widget and its arrow stay on screen.
        float chH;
        float chW;
        int h = Screen.height;
        int w = Screen.width;
        bool shifted_sideways = false;

        //左右　return小さい方
        if (dirct == 3 || dirct == 4)
        {
            // Screen.width is an int, so w / 2 truncates; for example, 1081 gives 540.
            if (screen_pos.x < w / 2)
                chW = screen_pos.x + transf_w / 2 + arrow_w;
            else
                chW = screen_pos.x - transf_w / 2 - arrow_w;
        }
        // 上下 return 小さい方
        else if (dirct == 0)
        {
            //横に入りきれない時
            if (screen_pos.x < w / 2 && screen_pos.x < transf_w)
            {
                chW = screen_pos.x + transf_w;
                shifted_sideways = true;
            }
            else if (screen_pos.x > w / 2 && w - screen_pos.x < transf_w)
            {
                chW = screen_pos.x - transf_w;
                shifted_sideways = true;
            }
            else
                chW = screen_pos.x;
        }
        else
        {
            // Clamps the center so half the widget stays inside; for example, width 300 at x = 100
            // moves the center to 150.
            if (screen_pos.x < w / 2 && screen_pos.x < transf_w)
                chW = transf_w / 2;
            else if (screen_pos.x > w / 2 && w - screen_pos.x < transf_w)
                chW = w - transf_w / 2;
            else
                chW = screen_pos.x;
        }

        // arrow 上下
        if (dirct == 1 || dirct == 2)
        {
            // With h = 1280, widget height 200 and arrow 80, a point at y = 1400 is clamped to
            // 1280 - 100 - 80 = 1100.
            if (screen_pos.y > h)
                chH = h - transf_h / 2 - arrow_w;
			else if (screen_pos.y < 0)
                chH = transf_h / 2 + arrow_w;
            else if (screen_pos.y < h / 2)
            {
                if (screen_pos.y < transf_h / 2 + arrow_w)
                    chH = transf_h / 2 + arrow_w;
                else
                    chH = screen_pos.y + transf_h / 2 + arrow_w;
            }
            else
            {
                if (h - screen_pos.y < transf_h / 2 + arrow_w)
                    chH = h - transf_h / 2 - arrow_w;
                else
                    chH = screen_pos.y - transf_h / 2 - arrow_w;
            }
        }
        else if (dirct == 0)
        {
            // After a sideways shift the height is kept, so the widget sits beside the target
            // rather than also moving vertically.
            if (shifted_sideways)
                chH = screen_pos.y;
            else if (screen_pos.y < h / 2)
                chH = screen_pos.y + transf_h / 2 + arrow_w;
            else
                chH = screen_pos.y - transf_h / 2 - arrow_w;
        }
        else
            chH = screen_pos.y;

        return new Vector3(chW, chH, screen_pos.z);
    }

    /// <summary>
    /// テキストとかオブジェクトが矢印の範囲内に収まるように変更
    /// </summary>
    Vector3 top(Vector3 tpos, float arrow_w, float h, Vector2 tsize)
    {
        // Screen y grows upward, so subtracting places the widget below the target. The bottom
        // helper adds instead, and left and right shift x in the same way.
        tpos.y = tpos.y - (arrow_w + h / 2 + tsize.y / 2) * rate.y;
        return new Vector3(tpos.x, tpos.y, tpos.z);
    }

    Vector3 bottom(Vector3 tpos, float arrow_w, float h, Vector2 tsize)
    {
        tpos.y = tpos.y + (arrow_w + h / 2 + tsize.y / 2) * rate.y;
        return new Vector3(tpos.x, tpos.y, tpos.z);
    }

    Vector3 left(Vector3 tpos, float arrow_w, float w, Vector2 tsize)
    {
        tpos.x = tpos.x + (arrow_w + w / 2 + tsize.x / 2) * rate.x;
        return new Vector3(tpos.x, tpos.y, tpos.z);
    }

    Vector3 right(Vector3 tpos, float arrow_w, float w, Vector2 tsize)
    {
        tpos.x = tpos.x - (arrow_w + w / 2 + tsize.x / 2) * rate.x;
        return new Vector3(tpos.x, tpos.y, tpos.z);
    }

    /// <summary>
    /// 矢印のスプライトの向きと座標を決定する
    /// </summary>
    int SetArrow(int dirct, float arrow_w, float h, float w)
    {
        // n is -1 for direction 1, 1 for direction 2 and 0 otherwise. Code 0 resets the sprite to
        // angle 0 at the local origin.
        int n = 0;
        float angle = 0;
        Vector3 v3Pos = new Vector3();
        if (dirct == 1)
        {
            angle = 0;
            v3Pos = new Vector3(0, h / 2 + arrow_w / 2, 0);
            n = -1;
        }
        else if (dirct == 2)
        {
            angle = 180;
            v3Pos = new Vector3(0, -1 * (h / 2 + arrow_w / 2), 0);
            n = 1;
        }
        else if (dirct == 3)
        {
            angle = 90;
            v3Pos = new Vector3(-1 * (w / 2 + arrow_w / 2), 0, 0);
        }
        else if (dirct == 4)
        {
            angle = 270;
            v3Pos = new Vector3(w / 2 + arrow_w / 2, 0, 0);
        }
        // Rotation is set in world space while position is set locally, relative to the widget.
        arrowSprite.transform.rotation = Quaternion.Euler(0, 0, angle); ;
        arrowSprite.transform.localPosition = v3Pos;
        return n;
    }

    /// <summary>
    /// 画面外に出たかの判定
    /// </summary>
    bool FitsOnScreen(Vector2 screen_pos, float h, float w)
    {
        // Callers pass design sizes, which are scaled by rate below before the test.
        int screen_h = Screen.height;
        int screen_w = Screen.width;

        // For example, a 100 × 200 box at rate 2 becomes 200 × 400, so its center needs y between
        // 100 and Screen.height - 100.
        h *= rate.y;
        w *= rate.x;

        // True means the box fits entirely on screen.
        if (screen_h < screen_pos.y + h / 2 || screen_pos.y - h / 2 < 0 || screen_w < screen_pos.x + w / 2 || screen_pos.x - w/2 < 0)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// 比の計算
    /// </summary>
    Vector2 GetRate(float sw, float sh)
    {
        //基準比かける現在解像度
        // Scale relative to a 640-pixel-high design; the same factor is used for both axes, so
        // width follows height.
        float rate = Screen.height/640f;
        // The sw and sh parameters are not read; a 1280-pixel-high screen gives a rate of 2 on
        // both axes.
        return new Vector2(rate, rate);
    }



    /// <summary>
    /// Each physics step with a target set, the parent is brought forward in NGUI depth so the
    /// arrow draws over other widgets.
    /// </summary>
    void FixedUpdate()
    {
        if (target)
            NGUITools.BringForward( mParent );
    }
    //lua
    public static int ShowArrow( ILuaState lua )
    {
        // The Lua arguments are 1 = object name, 2 = building flag and 3 = optional label text.
        // The function returns 0, so it pushes no Lua results.
        LuaRunner.Assert(lua, lua.GetTop() >= 2, "ShowArrow(string gameObjectName,bool isBuild,string text) Request 2 param.");

        string objectName = lua.ToString(1);
        bool bBuild = lua.ToBoolean(2);
        // Yields null when no object has that name, which makes SetTarget hide the arrow.
        GameObject target = GameObject.Find(objectName);
        
        if (lua.IsString(3))
            SetTarget( target, bBuild, Helper.EscapLng(lua.ToString(3)) );
        else
            SetTarget( target, bBuild, null );

        return 0;
    }

    public static int HideArrow( ILuaState lua )
    {
        // A null target clears tracking and hides the arrow; isBuild and the label stay as they
        // were.
        SetTarget( null, false, string.Empty );
        return 0;
    }
    
    /// <summary>
    /// Arrow オブジェクトにトラッキングするオブジェクトを登録する設定をする
    /// </summary>
    /// <param name="go">表示する際の位置とな</param>
    /// <param name="isbd">ターゲットが建物の場合は、trueに設定してください。</param>
    public static int SetTarget(GameObject go, bool isbd, string text = null)
    {
        // The target is assigned before the null check, so null always clears it while the other
        // settings are left alone.
        target = go;
        if (go)
        {
            isBuild = isbd;

            if (text == String.Empty || text == null)
            {
                mInst.showText = false;
                mInst.Label.transform.parent.gameObject.SetActive(mInst.showText);
            }
            else
            {
                mInst.showText = true;
                mInst.Label.transform.parent.gameObject.SetActive(mInst.showText);
                mInst.Label.text = text;
            }

            // Picks the camera that renders the target's layer, which SetUIArrow later uses for
            // placement.
            gameCamera = NGUITools.FindCameraForLayer(target.gameObject.layer);
        }

        return 0;
    }

}
