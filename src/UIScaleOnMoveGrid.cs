/*
 * Each frame, picks the grid child nearest the scroll view's centre along the grid's axis,
 * enlarges it and sets its alpha. The other children are scaled and faded by their own distance
 * from that centre. Start finds the parent UIScrollView and the axis once. Update recomputes
 * everything from current positions and fires OnSwitchCenter only when the centre child changes.
 */
using UnityEngine;

[RequireComponent(typeof(UIGrid))]
public class UIScaleOnMoveGrid : MonoBehaviour {

	private UIScrollView mScrollView;
	public Vector3 scaleIncreaseCenter = new Vector3(0.5f, 0.5f, 0.5f);
	public Vector3 scaleIncreaseOther = new Vector3(0.3f, 0.3f, 0.3f);
	public Vector3 startingScale = Vector3.one;             //The non-center panels in the scrollview will start at this value
	public float alphaIncreaseCenter = 0.5f;
	public float alphaIncreaseOther = 0.3f;
	public float startingAlpha = 0.5f;                              // The non-center panels in the scrollview will start at this value
	public bool scaleSmooth = true;
	public bool alphaSmooth = true;
	public bool forwardCenter = true;
	public string OnSwitchCenter;

	private bool scrollViewIsHorizontal;
	private Transform mLastCenter;
	// Use this for initialization
	void Start () {
		if (mScrollView == null) 
		{
			mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
			if (mScrollView == null)
			{
				Debug.LogWarning(GetType() + " requires " + typeof(UIScrollView) + " on a parent object in order to work", this);
				// Destroy is deferred, so Start still reads the grid; Update then returns early
				// because mScrollView stays null.
				Destroy(this);
			}
		}

		UIGrid uiGrid = GetComponent<UIGrid>();
		if (uiGrid.arrangement == UIGrid.Arrangement.Horizontal) 
		{
			scrollViewIsHorizontal = true;
		}
		else
		{
			scrollViewIsHorizontal = false;
		}
	}
	// Update is called once per frame
	void Update () {
		//对scrollview的state是否存在做assert
		if (mScrollView == null || mScrollView.panel == null)
		{ 
			return;
		}
		Transform gridTf = transform;
		int length = gridTf.childCount;
		if (0 == length) 
		{
			return;
		}
		//公式表明panel的worldCorners是[panel左下右上 按照顺时针排序]，所以center是0.5*(右上+左下)来得到
		Vector3[] worldCorners = mScrollView.panel.worldCorners;
		Vector3 scrollViewCenter = (worldCorners[2] + worldCorners[0]) * .5f;      
		float largestAlpha = 0f;
		Transform centerChildTf = null;
		//循环孩子们中找到最近的那个
		for (int i = 0; i < length; i++)   
		{ 
			Transform childTf = gridTf.GetChild(i);
			//如果为横屏显示，只比较x不比较y：
			float dist = scrollViewIsHorizontal ? Mathf.Abs (scrollViewCenter.x - childTf.position.x) : Mathf.Abs (scrollViewCenter.y - childTf.position.y);
			//取离scrollViewcenter最近 dist = 0的那个物体	
			float currentAlpha = 1 - dist;
			// With >= a later child wins ties, and BringForward runs for every child that raises
			// the running best, not only the final centre.
			if (currentAlpha >= largestAlpha)                       //this is the center of the scrollView
			{
				largestAlpha = currentAlpha;
				centerChildTf = childTf;
				if (forwardCenter) {
					NGUITools.BringForward(childTf.gameObject);
				}
			}
		}
		//如果找不到，那么这次update就跳过了
		if (centerChildTf == null) {
			// Reached only when every child is more than 1 unit from the centre.
			return;
		}

		{
			//更改center物体的scale
			centerChildTf.localScale = new Vector3(startingScale.x + scaleIncreaseCenter.x * largestAlpha,
			                                       startingScale.y + scaleIncreaseCenter.y * largestAlpha,
			                                       startingScale.z + scaleIncreaseCenter.z * largestAlpha);
			//如果递增
			if (startingAlpha > 0) {
				// The centre's alpha ignores distance (0.5 + 0.5 = 1 with defaults), while its
				// scale above grows with the score, e.g. 1 + 0.5 × 0.8 = 1.4.
				centerChildTf.GetComponent<UIWidget>().alpha = startingAlpha + alphaIncreaseCenter;
			}
            
			// mLastCenter is updated only here, so with no event name it never changes.
			if (!string.IsNullOrEmpty(OnSwitchCenter) && mLastCenter != centerChildTf)
			{
				EventManager.Fire(OnSwitchCenter, centerChildTf.gameObject);
				mLastCenter = centerChildTf;
			}
            
			//设置其他物体的scale
			for (int i = 0; i < length; i++)   
			{           //更改non-center物体的scale，由于子物体的数目可能有变化，所以实时计算
				Transform childTf = gridTf.GetChild(i);
				//如果就是centerChildTf就跳过执行
				if (childTf == centerChildTf)   
				{     //find in center, pass this
					continue;
				}
				float dist = scrollViewIsHorizontal ? Mathf.Abs (scrollViewCenter.x - childTf.position.x) : Mathf.Abs(scrollViewCenter.y - childTf.position.y);
				float currentAlpha = 1 - dist;
				
				if (scaleSmooth) 
				{
					// A child 0.5 units away scores 0.5 and gets 1 + 0.3 × 0.5 = 1.15; past 1 unit
					// the score is negative and the scale drops below startingScale.
					childTf.localScale = new Vector3(startingScale.x + scaleIncreaseOther.x * currentAlpha,                                            startingScale.y + scaleIncreaseOther.y * currentAlpha,                                            startingScale.z + scaleIncreaseOther.z * currentAlpha);
				}
				else
				{
					childTf.localScale = new Vector3(startingScale.x, startingScale.y, startingScale.z);
				}

				// A startingAlpha of 0 or less leaves every child's alpha untouched.
				if (startingAlpha > 0) 
				{
					UIWidget widget = childTf.GetComponent<UIWidget>();
					if (alphaSmooth) 
					{
						widget.alpha = startingAlpha + alphaIncreaseOther * currentAlpha;
					}
					else
					{
						widget.alpha = startingAlpha;
					}
				}
			}
		}
	}
}
