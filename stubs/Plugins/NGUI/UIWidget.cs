// Stand-in for NGUI 3.7 (UIRect, UIWidget, UILabel, UISprite, UITexture): widgets keep their values.
using System.Text.RegularExpressions;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public enum AnchorUpdate { OnEnable, OnUpdate }

	public abstract float alpha { get; set; }

	// Anchors are not laid out here: nothing reads them, so setting one does nothing.
	public void SetAnchor(GameObject go) { }

	public void SetAnchor(GameObject go, int left, int bottom, int right, int top) { }
}

public class UIWidget : UIRect
{
	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth = 0;

	public Color color { get { return mColor; } set { mColor = value; } }
	public override float alpha { get { return mColor.a; } set { mColor.a = value; } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public int width { get { return mWidth; } set { mWidth = Mathf.Max(2, value); } }
	public int height { get { return mHeight; } set { mHeight = Mathf.Max(2, value); } }
	public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }

	public void SetDimensions(int w, int h) { width = w; height = h; }

	// Asks for a redraw; nothing is drawn here.
	public virtual void MarkAsChanged() { }

	// Draw order: the panels' depths first, then the widgets'.
	public static int FullCompareFunc(UIWidget left, UIWidget right)
	{
		UIPanel lp = NGUITools.FindInParents<UIPanel>(left.gameObject), rp = NGUITools.FindInParents<UIPanel>(right.gameObject);
		int val = (lp != null ? lp.depth : 0).CompareTo(rp != null ? rp.depth : 0);
		return val != 0 ? val : left.mDepth.CompareTo(right.mDepth);
	}
}

public class UILabel : UIWidget
{
	[SerializeField] protected string mText = "";

	public string text { get { return mText; } set { mText = value ?? ""; } }

	// Text is not laid out, so any point of the label counts as on its first [url=...] link.
	public string GetUrlAtPosition(Vector3 worldPos)
	{
		Match m = Regex.Match(mText, @"\[url=([^\]]*)\]");
		return m.Success ? m.Groups[1].Value : null;
	}
}

public class UISprite : UIWidget
{
	[SerializeField] protected string mSpriteName;
	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }
}

public class UITexture : UIWidget
{
	[SerializeField] protected Texture mTexture;
	[SerializeField] protected Rect mRect = new Rect(0f, 0f, 1f, 1f);
	public Texture mainTexture { get { return mTexture; } set { mTexture = value; } }
	public Rect uvRect { get { return mRect; } set { mRect = value; } }
}
