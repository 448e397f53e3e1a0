using UnityEngine;

/// <summary>
/// The game's message box: a GameObject "UIMessageBox" with the NGUI labels "Title" and "Text",
/// an "Input" field when asked for, and the buttons of its style ("ButtonOK", "ButtonYes",
/// "ButtonNo", "ButtonCancel"). A button closes the box and answers the callback: OK/Yes with
/// (true, false, input), No with (false, false, input), Cancel with (false, true, input).
/// </summary>
public class UIMessageBox
{
	// Int constants, because most callers pass the style as an int (FormManager.ShowMsgBox, Login).
	public class ButtonStyle
	{
		public const int OK = 0;
		public const int YesNo = 1;
		public const int YesNoCancel = 2;
		public const int OkCancel = 3;
	}

	public delegate void Callback(bool response, bool isCancel, string input);

	/// <summary>
	/// yes, no and ok are the button captions. The bitmap font and the icon (atlasIndex, spriteName,
	/// highlightSpriteName, innerLoopLimit) only dress the box; haveInput >= 0 adds the input field.
	/// </summary>
	public static void Show(string title, string text, int style, Callback callback, string subtitle,
		string yes, string no, string ok, bool useOkBitMapFont = false, int atlasIndex = -1, string spriteName = null,
		string highlightSpriteName = null, int innerLoopLimit = 0, int haveInput = -1)
	{
		Debug.Log("UIMessageBox: " + title + ": " + text);
		GameObject box = new GameObject("UIMessageBox");
		AddChild(box, "Title").AddComponent<UILabel>().text = title;
		AddChild(box, "Text").AddComponent<UILabel>().text = text;
		UIInput input = haveInput >= 0 ? AddChild(box, "Input").AddComponent<UIInput>() : null;

		if (style == ButtonStyle.YesNo || style == ButtonStyle.YesNoCancel) {
			AddButton(box, "ButtonYes", yes, callback, true, false, input);
			AddButton(box, "ButtonNo", no, callback, false, false, input);
		} else {
			AddButton(box, "ButtonOK", ok, callback, true, false, input);
		}
		if (style == ButtonStyle.YesNoCancel || style == ButtonStyle.OkCancel) {
			AddButton(box, "ButtonCancel", "Cancel", callback, false, true, input);
		}
	}

	static GameObject AddChild(GameObject box, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = box.transform;
		return go;
	}

	static void AddButton(GameObject box, string name, string caption, Callback callback, bool response, bool isCancel, UIInput input)
	{
		GameObject button = AddChild(box, name);
		button.AddComponent<UILabel>().text = caption;
		button.AddComponent<BoxCollider>();
		UIEventListener.Get(button).onClick = delegate(GameObject go) {
			string value = input != null ? input.value : string.Empty;
			// Hidden at once, so a box the callback shows is the only one GameObject.Find sees.
			box.SetActive(false);
			Object.Destroy(box);
			callback(response, isCancel, value);
		};
	}
}
