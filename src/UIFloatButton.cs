/*
 * A single floating button that fills its four labels, icon and optional progress bar from values
 * passed in, with null arguments choosing which labels to show.
 */
using UnityEngine;

public class UIFloatButton : MonoBehaviour
{
    public UILabel LabelText;
    public UILabel LabelUpText;
    public UILabel LabelDisableText;
    public UILabel LabelTopText;

    public UISprite Icon;

    public GameObject PorgressBar;

    public UILabel PorgressBar_Lable;

    public UISlider PorgressBar_Slider;


    public void SetText(string text = null, string uptext = null, string disableText = null, string toptext = null)
    {
        // A null text leaves the main label unchanged, but a null uptext hides the up label.
        if (text != null)
            WatchLabel.SetLabelSmart(LabelText, text);
        if (uptext != null)
            WatchLabel.SetLabelSmart(LabelUpText, uptext);
        else
            LabelUpText.enabled = false;

        // A disable text takes over from the top label and hides it; the top text is applied only
        // when there is no disable text.
        if (disableText != null)
        {
            WatchLabel.SetLabelSmart(LabelDisableText, disableText);
            LabelTopText.enabled = false;
        }
        else if (toptext != null)
            WatchLabel.SetLabelSmart(LabelTopText, toptext);
    }

    public void SetIcon(string spriteName)
    {
        Icon.spriteName = spriteName;
    }

    public void SetProgressBar(double curVal = 0.0f, double maxVal = 0.0f)
    {
        // A zero max hides the bar. For example, 30 out of 120 shows the bar at 0.25 with its
        // caption cleared.
        if (maxVal != 0)
        {
            PorgressBar.SetActive(true);
            var val = (float)(curVal / maxVal);
            PorgressBar_Slider.value = val;
            PorgressBar_Lable.text = string.Empty;
            return;
        }

        PorgressBar.SetActive(false);
    }
}
