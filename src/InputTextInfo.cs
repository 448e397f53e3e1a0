/*
 * Wraps a set of NGUI input fields: Awake fails at once when none are assigned, and the other
 * methods read or clear the fields' values by index.
 */
using UnityEngine;

/// <summary>
/// 输入框信息,用来主要获取输入的信息
/// </summary>

public class InputTextInfo : MonoBehaviour
{
    public UIInput[] mInput;
    public void Awake()
    {
        if (mInput.Length == 0) throw new System.Exception("error! UIInput not found");
    }

    void Start()
    {

    }

    void Update()
    {

    }

    public string GetInputText(int index = 0)
    {
        // A missing or destroyed field yields an empty string. An index past the end of the array
        // still throws.
        if (mInput[index])
        {
            return mInput[index].value;
        }
        return string.Empty;
    }

    public void ClearText()
    {
        for (int i = 0; i < mInput.Length; i++ )
        {
            if (mInput[i]) mInput[i].value = string.Empty;
        }
    }
}
