/*
 * A collect icon shown over a building. Add sets the sprite, position and depth and plays the
 * appear animation. SetRed and SetNormal switch the tint of its three widgets. A click hides the
 * icon through its building and reports the collection.
 */
using UnityEngine;
using System.Collections.Generic;

public class OnIconCollect : MonoBehaviour {
  public Building targetBuilding;
  public UIWidget Icon;
  public UIWidget OutLine;
  public UIWidget Arrows;

  private string resourceType;

	void Start () {
	}
	
	void Update () {
	}

  public void Add(string iconName, Building b, UIRect rect) {
    resourceType = iconName;
    GetComponent<UISprite>().spriteName = iconName;
    Vector3 pos = Vector3.zero;
    pos.y = 80;
    transform.localPosition = pos;

    targetBuilding = b;

    // DepthOffset ties the depth of this icon and its children to the given rect, updating when it
    // is enabled.
    DepthOffset offset = gameObject.AddComponent<DepthOffset>();
    offset.AlsoAdjustChild = true;
    offset.UpdateWhen = UIRect.AnchorUpdate.OnEnable;
    offset.Parent = rect;

    ActiveAnimation.Play(animation, null, AnimationOrTween.Direction.Forward, AnimationOrTween.EnableCondition.DoNothing, AnimationOrTween.DisableCondition.DisableAfterReverse);
  }

  public void SetRed() {
    Icon.color = new Color(1.0f, 0.3f, 0.3f);
    OutLine.color = new Color(1.0f, 0.3f, 0.3f);
    Arrows.color = new Color(1.0f, 0.3f, 0.3f);
  }
  public void SetNormal() {
    Icon.color = Color.white;
    OutLine.color = new Color(1.0f, 0.7f, 0.3f);
    Arrows.color = new Color(1.0f, 0.7f, 0.3f);
  }

  public void OnClick() {
    // Does nothing until Add has set a building. The building's luaFile travels with the event
    // under the LuaFile key.
    if(targetBuilding) {
      targetBuilding.HideCollectIcon();
      Dictionary<object, object> data = new Dictionary<object,object>();
      data["LuaFile"] = targetBuilding.luaFile;
      EventManager.Fire("Event.City.CollectComplete", new object[] { data });
    }
  }
}
