/*
 * Draws a star map as NGUI widgets under this object, from logical coordinates. SetStarChartSize
 * clears the map and sets width, height and offset, each multiplied by scale. The Draw methods
 * then convert coordinates through LogicToPosition and add the instantiated prefabs as children.
 * Stars are kept by id so their colour, flash and flag can change later, while lines are only
 * returned to the caller.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Draws the star map; stars maps star ids to star objects. Star prefabs must have the sprite at
/// child 0, the label at child 1, the flag at child 3 and the flash at child 4.
/// </summary>
public class StartChart : MonoBehaviour {
  public GameObject s;
  public GameObject l;
  public GameObject a;
  public UIScrollView usv;
  public float scale = 4.0f;
  public float width;
  public float height;
  public float offset;
  static Action<GameObject> oo;

  Dictionary<string, GameObject> stars = new Dictionary<string, GameObject>();

	void Start () {
	}
	
	void Update () {
	}

  /// <summary>
  /// Scales a logical coordinate and shifts it so the chart is centred on this object. With scale
  /// 4, SetStarChartSize(200, 100, 10) gives width 800 and offset 40, so logical x 50 maps to 50*4
  /// - 400 + 40 = -160.
  /// </summary>
  float LogicToPosition(float logic, float size) {
    return logic * scale - size / 2 + offset;
  }
  float LogicWidthToPosition(float w) {
    return LogicToPosition(w, width);
  }
  float LogicHeightToPosition(float h) {
    return LogicToPosition(h, height);
  }


  public GameObject DrawStar(string id, float x, float y, string spriteName, string name) {
    x = LogicWidthToPosition(x);
    y = LogicHeightToPosition(y);
    GameObject go = (GameObject)Instantiate(s);
    go.name = id.ToString();
    go.transform.parent = this.transform;
    go.transform.localPosition = new Vector3(x,y,0);
    go.transform.localScale = Vector3.one;
    go.GetComponent<UISprite>().spriteName = spriteName;
    GameObject text = go.transform.GetChild(1).gameObject;
    text.GetComponent<UILabel>().text = name;

    // Redrawing an existing id destroys the old star and keeps only the new one.
    if(stars.ContainsKey(id)) {
      Destroy(stars[id]);
    }
    stars[id] = go;
    // Lets drags that start on a star scroll the enclosing scroll view.
    go.AddComponent<UIDragScrollView>();
    return go;
  }

  public void DrawStarColor(string id, float r, float g, float b, float a) {
    // Colour parts come on a 0–255 scale and are divided by 255, so (255, 128, 0, 255) becomes
    // about (1, 0.5, 0, 1). An unknown id throws.
    GameObject star = stars[id].transform.GetChild(0).gameObject;
    UISprite sp = star.GetComponent<UISprite>(); 
    Color c = new Color(r/255, g/255, b/255, a/255);
    sp.color = c;
  }

  public void SetFlashing(bool enable, string id = null) {
    // With no id, the flash of every drawn star is switched, and stars already destroyed are
    // skipped. An unknown id is ignored.
    if(id == null) {
      foreach(var pair in stars) {
        if(pair.Value != null) {
          GameObject flash = pair.Value.transform.GetChild(4).gameObject;
          flash.SetActive(enable);
        }
      }
    } else if(stars.ContainsKey(id)) {
      GameObject flash = stars[id].transform.GetChild(4).gameObject;
      flash.SetActive(enable);
    }
  }

  public void SetStarFlag(string id, bool enable, bool changeColor=false) {
    GameObject flag = stars[id].transform.GetChild(3).gameObject;
    flag.SetActive(enable);
    flag.GetComponent<TweenPosition>().PlayForward();
    flag.GetComponent<TweenRotation>().PlayForward();
    UISprite sp = flag.GetComponent<UISprite>();
    if(changeColor) {
      sp.color = Color.green;
    } else {
      sp.color = Color.white;
    }
  }


  public GameObject DrawLine(float x1, float y1, float x2, float y2) {
    x1 = LogicWidthToPosition(x1);
    y1 = LogicHeightToPosition(y1);
    x2 = LogicWidthToPosition(x2);
    y2 = LogicHeightToPosition(y2);
    GameObject go = (GameObject)Instantiate(l);
    go.transform.parent = this.transform;
    UIWidget widget = go.GetComponent<UIWidget>();
    // The length is the distance between the converted end points, cut to an integer. For end
    // points (0,0) and (3,4), the widget gets width 5, is turned from the x axis toward the second
    // point, and is centred at (1.5, 2).
    int length = (int)(Mathf.Sqrt(((x1-x2)*(x1-x2)+(y1-y2)*(y1-y2))));
    widget.width = length;
    Vector3 pos1 = new Vector3(x1,y1,0);
    Vector3 pos2 = new Vector3(x2,y2,0);
    go.transform.localRotation = Quaternion.FromToRotation(Vector3.right, pos2-pos1);
    go.transform.localPosition = Vector3.Lerp(pos1, pos2, 0.5f);
    go.transform.localScale = Vector3.one;
    return go;
  }

  public GameObject DrawAreaLine(float x1, float y1, float x2, float y2, float r, float g, float b, float alpha) {
    x1 = LogicWidthToPosition(x1);
    y1 = LogicHeightToPosition(y1);
    x2 = LogicWidthToPosition(x2);
    y2 = LogicHeightToPosition(y2);
    GameObject go = (GameObject)Instantiate(a);
    go.transform.parent = this.transform;
    UIWidget widget = go.GetComponent<UIWidget>();
    int length = (int)(Mathf.Sqrt(((x1-x2)*(x1-x2)+(y1-y2)*(y1-y2))));
    widget.width = length;
    Vector3 pos1 = new Vector3(x1,y1,0);
    Vector3 pos2 = new Vector3(x2,y2,0);
    go.transform.localRotation = Quaternion.FromToRotation(Vector3.right, pos2-pos1);
    go.transform.localPosition = Vector3.Lerp(pos1, pos2, 0.5f);
    go.transform.localScale = Vector3.one;
    // set color
    UISprite sp = go.GetComponent<UISprite>(); 
    Color c = new Color(r/255, g/255, b/255, alpha/255);
    sp.color = c;
    return go;
  }


  public void Clear() {
    var list = new List<GameObject>();
    var count = transform.childCount;
    // Children are gathered first and destroyed afterwards, so the index loop is not disturbed as
    // objects leave the hierarchy.
    for (var i = 0; i < count; ++i) {
      var child = transform.GetChild(i);
      list.Add(child.gameObject);
    }
    list.ForEach((child) => {
      NGUITools.Destroy(child);
    });

    stars.Clear();
  }

  public void SetStarChartSize(int w, int h, int _offset) {
    Clear();
		UIWidget wd = GetComponent<UIWidget>();
    // Sizes are stored already multiplied by scale, and they are truncated to int only for the
    // widget.
    width = w * scale;
    height = h * scale;
    offset = _offset * scale;
		wd.width = (int)width;
		wd.height = (int)height;
  }
}
