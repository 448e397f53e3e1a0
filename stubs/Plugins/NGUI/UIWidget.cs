// Stand-in for NGUI 3.7 (UIRect, UIWidget, UILabel, UIBasicSprite, UISprite, UITexture): widgets keep their values.
using System.Text.RegularExpressions;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public enum AnchorUpdate { OnEnable, OnUpdate, OnStart }

	[System.Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;
		public AnchorPoint() { }
		public AnchorPoint(float relative) { this.relative = relative; }
	}

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint(1f);
	public AnchorUpdate updateAnchors = AnchorUpdate.OnUpdate;

	public abstract float alpha { get; set; }
	public bool isAnchored { get { return leftAnchor.target || rightAnchor.target || bottomAnchor.target || topAnchor.target; } }

	// Anchors every side to the object, keeping the sides' offsets.
	public void SetAnchor(GameObject go)
	{
		Transform t = go ? go.transform : null;
		leftAnchor.target = rightAnchor.target = bottomAnchor.target = topAnchor.target = t;
	}

	// Anchors the sides to the object's edges with these pixel offsets.
	public void SetAnchor(GameObject go, int left, int bottom, int right, int top)
	{
		SetAnchor(go);
		leftAnchor.relative = 0f; leftAnchor.absolute = left;
		bottomAnchor.relative = 0f; bottomAnchor.absolute = bottom;
		rightAnchor.relative = 1f; rightAnchor.absolute = right;
		topAnchor.relative = 1f; topAnchor.absolute = top;
	}
}

public class UIWidget : UIRect
{
	protected Color mColor = Color.white;
	protected int mWidth = 100;
	protected int mHeight = 100;
	protected int mDepth = 0;
	[System.NonSerialized] protected bool mChanged = true;

	public Color color { get { return mColor; } set { mColor = value; mChanged = true; } }
	public override float alpha { get { return mColor.a; } set { mColor.a = value; mChanged = true; } }
	public int depth { get { return mDepth; } set { mDepth = value; mChanged = true; } }
	public int width { get { return mWidth; } set { mWidth = Mathf.Max(2, value); mChanged = true; } }
	public int height { get { return mHeight; } set { mHeight = Mathf.Max(2, value); mChanged = true; } }
	public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }
	public bool hasChanged { get { return mChanged; } }

	public void SetDimensions(int w, int h) { width = w; height = h; }

	// Asks for a redraw; nothing is drawn here, so it only raises the flag.
	public virtual void MarkAsChanged() { mChanged = true; }

	public UIPanel panel { get { return NGUITools.FindInParents<UIPanel>(gameObject); } }

	// Draw order: the panels' depths first, then the widgets'.
	public static int FullCompareFunc(UIWidget left, UIWidget right)
	{
		UIPanel lp = left.panel, rp = right.panel;
		int val = (lp != null ? lp.depth : 0).CompareTo(rp != null ? rp.depth : 0);
		return val != 0 ? val : left.mDepth.CompareTo(right.mDepth);
	}
}

public class UILabel : UIWidget
{
	protected string mText = "";
	public int fontSize = 16;

	public string text { get { return mText; } set { mText = value ?? ""; mChanged = true; } }

	// Text is not laid out, so any point of the label counts as on its first [url=...] link.
	public string GetUrlAtPosition(Vector3 worldPos)
	{
		Match m = Regex.Match(mText, @"\[url=([^\]]*)\]");
		return m.Success ? m.Groups[1].Value : null;
	}
}

public abstract class UIBasicSprite : UIWidget { }

public class UISprite : UIBasicSprite
{
	protected string mSpriteName;
	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; mChanged = true; } }
}

public class UITexture : UIBasicSprite
{
	protected Texture mTexture;
	protected Rect mRect = new Rect(0f, 0f, 1f, 1f);
	public Texture mainTexture { get { return mTexture; } set { mTexture = value; mChanged = true; } }
	public Rect uvRect { get { return mRect; } set { mRect = value; mChanged = true; } }
}
