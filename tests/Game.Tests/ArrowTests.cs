using UnityEngine;
using Xunit;

// The tutorial arrow, shown and hidden by a script through the "Arrow.cs" library.
public class ArrowTests
{
    Arrow arrow;
    UISprite sprite;
    UILabel label;

    public ArrowTests()
    {
        TestEnv.Reset();
        string file = TestEnv.Script("arrow", @"local a = require 'Arrow.cs'
function OnEvent(name, target, build, text)
  if name == 'Event.Test.Show' then a.ShowArrow(target, build, text) elseif name == 'Event.Test.Hide' then a.HideArrow() end
end");
        TestEnv.Start();
        // 960x640 screen; an orthographic camera where a world unit is a pixel and (0,0) the screen centre.
        var root = new GameObject("UI Root");
        root.AddComponent<UIRoot>();
        var cam = Child(root, "Camera").AddComponent<Camera>();
        cam.transform.position = new Vector3(0, 0, -10);
        cam.orthographic = true;
        cam.orthographicSize = 320;
        cam.gameObject.tag = "MainCamera";
        cam.gameObject.AddComponent<UICamera>();
        var go = Child(Child(root, "Holder"), "Arrow");
        go.SetActive(false);
        go.AddComponent<UIWidget>().SetDimensions(200, 60);
        arrow = go.AddComponent<Arrow>();
        arrow.ArrowSprite = sprite = Child(go, "Sprite").AddComponent<UISprite>();
        sprite.SetDimensions(40, 40);
        arrow.Label = label = Child(Child(go, "Box"), "Label").AddComponent<UILabel>();
        arrow.uiCamera = cam;
        go.SetActive(true);
        TestEnv.RunScript(file);
    }

    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    static GameObject Target(float x, float y, int h)
    {
        var go = new GameObject("Target");
        go.transform.position = new Vector3(x, y, 0);
        if (h > 0) go.AddComponent<UIWidget>().SetDimensions(100, h);
        return go;
    }

    // x and y only: the arrow of a building off screen lies on the camera plane.
    static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.True(((Vector2)expected - (Vector2)actual).magnitude < 0.01f, "expected " + expected + ", got " + actual);
    }

    [Fact]
    public void ScriptShowsTheArrowWithTextAtAWidgetAndHidesIt()
    {
        Target(0, 0, 40);
        Assert.False(sprite.gameObject.activeSelf);
        EventManager.Fire("Event.Test.Show", "Target", false, "{Building_In_Complete}!");
        Host.Step();
        Assert.True(sprite.gameObject.activeInHierarchy && label.gameObject.activeInHierarchy);
        Assert.Equal("Complete!", label.text);
        // Below the widget (its bottom at -20, then the 40 px arrow, then half the 60 px box), pointing up.
        Near(new Vector3(0, -90, 0), arrow.transform.position);
        Near(new Vector3(0, 50, 0), sprite.transform.localPosition);

        var hider = new GameObject("Dialog");
        arrow.hideWhenShow = hider;
        Host.Step();
        Assert.False(sprite.gameObject.activeSelf);
        hider.SetActive(false);
        EventManager.Fire("Event.Test.Show", "Target", false);
        Host.Step();
        Assert.True(sprite.gameObject.activeSelf);
        Assert.False(label.transform.parent.gameObject.activeSelf);

        EventManager.Fire("Event.Test.Hide");
        Host.Step();
        Assert.False(sprite.gameObject.activeSelf);
    }

    // The first side of the widget where the box fits: below, above, right, left; a building off screen
    // gets the arrow at the screen edge towards it.
    [Theory]
    [InlineData(0, -290, 40, false, 0, -200, 180, 0, -50)]
    [InlineData(0, 0, 600, false, 190, 0, 90, -120, 0)]
    [InlineData(420, 0, 600, false, 230, 0, 270, 120, 0)]
    [InlineData(0, 1000, 0, true, 0, 250, 0, 0, 50)]
    public void ArrowGoesWhereTheBoxFits(float x, float y, int h, bool building, float ax, float ay, float angle, float sx, float sy)
    {
        Target(x, y, h);
        EventManager.Fire("Event.Test.Show", "Target", building);
        Host.Step();
        Near(new Vector3(ax, ay, 0), arrow.transform.position);
        Near(new Vector3(sx, sy, 0), sprite.transform.localPosition);
        Assert.Equal(angle, sprite.transform.eulerAngles.z, 1);
    }
}
