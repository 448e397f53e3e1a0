/*
 * On Awake, enables this object's UISprite and anchors it 100 units beyond every edge of the
 * parent UIRoot; clicking clickObject then deactivates panel.
 */
using UnityEngine;

public class UIPanelDimmer : MonoBehaviour
{
	public GameObject clickObject;
	public GameObject panel;

	public void Awake()
	{
		UISprite	sprite = GetComponent<UISprite>();
		sprite.enabled	= true;
		UIRoot root	= NGUITools.FindInParents<UIRoot>(gameObject);
		sprite.SetAnchor(root.gameObject, -100, -100, 100, 100);
		gameObject.SetActive(true);
		if(clickObject != null)
			UIEventListener.Get(clickObject).onClick = OnCloseClick;
	}
	protected virtual void OnCloseClick(GameObject go)
	{
		panel.SetActive(false);
	}
}
