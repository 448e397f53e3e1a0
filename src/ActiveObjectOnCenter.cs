/*
 * When a centering panel finishes snapping to a child, this reactivates a set of objects, fades
 * them in and fires a finish event. When this object is dragged, it hides and dims those objects
 * and disables the buttons under a second set. Start must run before any centering completes,
 * because that is where the finish callback gets hooked.
 */
using UnityEngine;

public class ActiveObjectOnCenter : MonoBehaviour
{
	public GameObject[] deactiveMembers;
	public GameObject[] disableMembers;
	public GameObject UICenter;

	void Start()
	{
		UICenterOnChild center = UICenter.GetComponent<UICenterOnChild>();
		// Assigning with = replaces any callback already on the centering component, so this
		// becomes its only finish handler.
		center.onFinished = new SpringPanel.OnFinished(OnFinishCenter);
	}

	// Update is called once per frame
	void Update ()
	{
	
	}

	void OnFinishCenter()
	{
		foreach (GameObject m in deactiveMembers)
		{
			m.SetActive(true);
			TweenAlpha.Begin(m, 0.5f, 1f);
		}
		System.Collections.Generic.Dictionary<object, object> d = new System.Collections.Generic.Dictionary<object, object>();
		EventManager.Fire("Event.FormRecruitCommander.OnFinishCenter", new object[] { d });
	}

	void OnDrag(Vector2 delta)
	{
		foreach (GameObject m in deactiveMembers)
		{
			m.SetActive(false);
			// Alpha is left at 0.3 while the object is inactive, so the next TweenAlpha in
			// OnFinishCenter rises from 0.3 to 1 over 0.5 seconds.
			m.GetComponent<UIWidget>().alpha = 0.3f;

		}
		foreach (GameObject m in disableMembers)
		{
			m.GetComponentInChildren<UIButton>().isEnabled = false;
		}
	}
}
