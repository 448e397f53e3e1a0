/*
 * Tests NGUI components and the game's UI scripts by building their objects in code, stepping
 * frames with Host and feeding mouse, keys and events, mostly without a login. Ui makes a
 * one-unit-per-pixel UI camera, maps mouse coordinates onto it, adds components with colliders,
 * and subscribes UiCatch objects that record fired events. Assertions read component state after
 * Host.Step or Host.RunFor, so the order of set-up, frames and events matters.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Records the events it is subscribed to; it goes with the scene, so TestEnv.Reset drops its subscriptions.
public class UiCatch : MonoBehaviour
{
	/// <summary>
	/// One entry per event received, the ResponseData's data list; in these tests element 0 is the
	/// event name and element 1 its payload.
	/// </summary>
	public List<List<object>> Got = new List<List<object>>();
	public void On(EventManager.ResponseData r) { Got.Add(r.data); }
	/// <summary>
	/// Formats each entry as name:payload[key]; it throws if a payload isn't a dictionary or lacks
	/// the key.
	/// </summary>
	public List<string> Names(string key) { return Got.ConvertAll(d => d[0] + ":" + ((Dictionary<object, object>)d[1])[key]); }
}

static class Ui
{
	// An NGUI camera: orthographic, one unit a pixel, the screen's centre at the origin.
	public static Camera Cam()
	{
		Host.SetScreenSize(960, 640);
		Camera c = Add<Camera>("UI Camera");
		// Half the 640-pixel height as orthographic size makes one unit one pixel, and the near
		// and far planes keep objects at z 0 inside the view.
		c.orthographic = true; c.orthographicSize = 320; c.nearClipPlane = -10; c.farClipPlane = 10;
		c.gameObject.AddComponent<UICamera>();
		return c;
	}

	// The mouse over world point (x, y) of that camera for one frame; down presses or releases the button.
	public static void Mouse(float x, float y, bool? down = null)
	{
		// Screen coordinates start at the lower left, so half the screen size is added: world (0,
		// -200) becomes screen (480, 120).
		Host.SetMousePosition(new Vector3(480 + x, 320 + y, 0));
		if (down.HasValue) Host.SetMouseButton(0, down.Value);
		Host.Step();
	}

	/// <summary>
	/// Press and release fall on separate frames, so UICamera sees both.
	/// </summary>
	public static void Click(float x, float y) { Mouse(x, y, true); Mouse(x, y, false); }

	public static T Add<T>(string name, GameObject parent = null, float x = 0, float y = 0) where T : Component
	{
		var go = new GameObject(name);
		// The parent is set before localPosition, so x and y are relative to the parent.
		if (parent) go.transform.parent = parent.transform;
		go.transform.localPosition = new Vector3(x, y, 0);
		return go.AddComponent<T>();
	}

	public static T Box<T>(string name, float x, float y, float w, float h) where T : Component
	{
		T c = Add<T>(name, null, x, y);
		// The collider is what UICamera's raycast hits; its size is in units, here pixels.
		c.gameObject.AddComponent<BoxCollider>().size = new Vector3(w, h, 1);
		return c;
	}

	public static UiCatch Listen(params string[] names)
	{
		UiCatch c = Add<UiCatch>("Catch");
		foreach (string n in names) EventManager.Subscribe(n, c.On, false);
		return c;
	}

	/// <summary>
	/// Templates are written with single quotes; every single quote becomes a double quote, so a
	/// name can't contain one.
	/// </summary>
	public static GameObject Template(string json) { return Prefab.Load(json.Replace('\'', '"')); }

	public static Dictionary<object, object> Dict(object key, object value) { return new Dictionary<object, object> { { key, value } }; }
}

// The UI helpers.
public class UiTests
{
	public UiTests() { TestEnv.Reset(); }

	// The interval as JSON gives it: a fraction (double) or whole seconds (long).
	[Theory]
	[InlineData("0.5", 0.25f)]
	[InlineData("2", 1f)]
	public void WatchLabelAsksAtItsIntervalAndShowsTheReply(string interval, float halfInterval)
	{
		UILabel lab = Ui.Add<UILabel>("Gold");
		UiCatch c = Ui.Listen("Event.Gold");
		// The spec array holds the class, the event to ask, the placeholder text, the arguments
		// and the interval; the returned name is the reply event to fire.
		Assert.Equal("Event.Gold_Pong", WatchLabel.SetLabelSmart(lab, "[\"WatchLabel\",\"Event.Gold\",\"...\",[7]," + interval + "]"));
		Assert.Equal("...", lab.text);
		// Half the interval sends nothing; the second half reaches it (0.25 + 0.25 = 0.5 s) and
		// one request goes out carrying [7], read back as a long.
		Host.Step(halfInterval);
		Assert.Empty(c.Got);
		Host.Step(halfInterval);
		Assert.Single(c.Got);
		Assert.Equal(7L, ((List<object>)c.Got[0][1])[0]);
		EventManager.Fire("Event.Gold_Pong", Ui.Dict("Text", "120"));
		Assert.Equal("120", lab.text);

		// Plain text ends the watch: no more requests, a late reply changes nothing.
		Assert.Equal("", WatchLabel.SetLabelSmart(lab, "plain"));
		// Two whole intervals, stepped half at a time, would have sent two more requests were the
		// watch still on.
		Host.RunFor(4 * halfInterval, halfInterval);
		EventManager.Fire("Event.Gold_Pong", Ui.Dict("Text", "0"));
		Assert.Equal("plain", lab.text);
		Assert.Single(c.Got);
	}

	[Fact]
	public void StarChartPlacesStarsAndLinesAndRedrawsAnId()
	{
		StartChart chart = Ui.Add<UIWidget>("Chart").gameObject.AddComponent<StartChart>();
		chart.s = Ui.Template("{'name':'Star','components':[{'type':'UISprite'}],'children':[{'name':'Icon','components':[{'type':'UISprite'}]}," +
			"{'name':'Name','components':[{'type':'UILabel'}]},{'name':'Ring'},{'name':'Flag'},{'name':'Flash','active':false}]}");
		chart.l = Ui.Template("{'name':'Line','components':[{'type':'UISprite'}]}");
		chart.SetStarChartSize(100, 50, 0);
		// Drawing the same id again replaces the earlier star, which is gone after the frame
		// below.
		GameObject old = chart.DrawStar("7", 10, 10, "dim", "Old");
		GameObject star = chart.DrawStar("7", 50, 30, "sun", "Sol");
		chart.DrawStarColor("7", 255, 0, 0, 255);
		chart.SetFlashing(true);
		GameObject line = chart.DrawLine(0, 0, 30, 40);
		Host.Step();

		// The expected numbers fit four units per chart unit with the chart centred: width 100 × 4
		// = 400; star (50, 30) gives (200 − 200, 120 − 100) = (0, 20); the line of length 50 gives
		// 200, placed at its midpoint (15, 20), i.e. (60 − 200, 80 − 100).
		Assert.Equal(400, chart.GetComponent<UIWidget>().width);
		Assert.True(old == null);
		Assert.Equal(new Vector3(0, 20, 0), star.transform.localPosition);
		// Children follow the template's order: Icon 0, Name 1, Ring 2, Flag 3, Flash 4; Flash
		// starts inactive, so SetFlashing turned it on.
		Assert.Equal("Sol", star.transform.GetChild(1).GetComponent<UILabel>().text);
		Assert.Equal(Color.red, star.transform.GetChild(0).GetComponent<UISprite>().color);
		Assert.True(star.transform.GetChild(4).gameObject.activeSelf);
		Assert.Equal(200, line.GetComponent<UIWidget>().width);
		Assert.Equal(new Vector3(-140, -20, 0), line.transform.localPosition);

		// Setting the size again clears every star and line at once.
		chart.SetStarChartSize(100, 50, 0);
		Assert.Equal(0, chart.transform.childCount);
	}

	[Fact]
	public void IconTexturesAreSharedByNameAndFreedAfterTheLastRelease()
	{
		Ui.Add<IconGenerator>("IconGenerator");
		RenderUITarget a = Ui.Add<UITexture>("A").gameObject.AddComponent<RenderUITarget>();
		RenderUITarget b = Ui.Add<UITexture>("B").gameObject.AddComponent<RenderUITarget>();
		GameObject m1 = new GameObject("Ship_1"), m2 = new GameObject("Ship_1"), hero = new GameObject("Hero");
		// Both targets ask for the same name, so b shows the texture a's stage renders; the shared
		// RenderTexture is read from b.
		a.addGameObject(ref m1, "Ship_1", "ship");
		b.addGameObject(ref m2, "Ship_1", "ship");
		a.addGameObject(ref hero, "Hero", "commander");
		var tex = (RenderTexture)b.GetComponent<UITexture>().mainTexture;
		Assert.Equal(9, m1.layer);
		Host.Step();
		Assert.True(m2 == null);     // the cached texture serves the second user
		Assert.True(m1 == null);     // a ship icon renders once, then its stage goes
		Assert.False(hero == null);  // other icons stay animated

		// The release key is the name with False appended, as it stands; a's release leaves b as a
		// user, so the texture survives the frame.
		a.releaseTexture("Ship_1False");
		Host.Step();
		Assert.True(tex.IsCreated());
		b.releaseTexture("Ship_1False");
		Assert.False(b.GetComponent<UITexture>().enabled);
		Host.Step();
		// b's release is the last, so the texture is freed one frame later.
		Assert.False(tex.IsCreated());
		GameObject m3 = new GameObject("Ship_1");
		// The name is no longer cached, so a new add makes a fresh texture.
		a.addGameObject(ref m3, "Ship_1", "ship");
		Assert.NotSame(tex, a.GetComponent<UITexture>().mainTexture);
	}

	static Dictionary<object, object> Seg(double exp, double max, double level)
	{
		// A level segment under keys "1" to "3": current experience, experience for the level, and
		// the level number.
		return new Dictionary<object, object> { { "1", exp }, { "2", max }, { "3", level } };
	}

	[Fact]
	public void ExpBarWaitsForActivationThenFillsLevelByLevel()
	{
		var root = new GameObject("Exp");
		root.SetActive(false);
		ExpAnimed exp = root.AddComponent<ExpAnimed>();
		exp.slider = Ui.Add<UISlider>("Bar", root);
		exp.processBar = exp.slider.gameObject.AddComponent<AnimedProcessBar>();
		exp.processBar.label = Ui.Add<UILabel>("Num", root);
		exp.expNumber = Ui.Add<Animation>("ExpNum", root);
		exp.levelUp = Ui.Add<Animation>("LevelUp", root);
		UILabel level = Ui.Add<UILabel>("Level", root);
		exp.Init(new Dictionary<object, object> { { "1", Seg(40, 200, 3) }, { "2", Seg(0, 300, 4) }, { "3", Seg(30, 120, 5) } }, false, false, level.gameObject);
		// While the bar is inactive, a second of frames leaves the level label untouched.
		Host.RunFor(1f);
		Assert.Equal("", level.text);

		root.SetActive(true);
		// Activation alone shows the first segment at once: 40 / 200 = 0.2.
		Assert.Equal(0.2f, exp.slider.value, 3);
		Assert.Equal("40/200", exp.processBar.label.text);
		Host.RunFor(3f);
		// Three seconds take the bar through level 4 (0/300) to the last segment, 30 / 120 = 0.25,
		// with level 5 shown.
		Assert.Equal(0.25f, exp.slider.value, 3);
		Assert.Equal("30/120", exp.processBar.label.text);
		Assert.Equal("5", level.text);
		Assert.True(exp.levelUp.gameObject.activeSelf && exp.expNumber.gameObject.activeSelf);
	}

	[Fact]
	public void ClickMenuOpensSizedBesideThePointerAndItsButtonClosesIt()
	{
		Ui.Cam();
		UIWidget open = Ui.Box<UIWidget>("Open", 0, -200, 200, 100);
		// Box sizes only the collider, so the widget's width is set here.
		open.width = 200;
		var go = new GameObject("Menu");
		go.SetActive(false);
		UIClickMenu menu = go.AddComponent<UIClickMenu>();
		go.AddComponent<BoxCollider>();
		menu.CloseFromObj = open.gameObject;
		menu.Grid = Ui.Add<UIGrid>("Grid", go);
		menu.Grid.cellWidth = 120; menu.Grid.cellHeight = 40;
		for (int i = 0; i < 3; i++) Ui.Add<UISprite>("Item" + i, menu.Grid.gameObject);
		menu.sprite = Ui.Add<UISprite>("Bg", go);
		// The pointer sits at (0, 100) when Refresh runs, which is where the menu opens beside.
		Ui.Mouse(0, 100);
		menu.Refresh();

		Assert.True(go.activeSelf);
		// 136 fits the cell width 120 plus 16, and three cells of 40 (120) plus 16; the collider
		// takes the same size.
		Assert.Equal(new Vector2(136, 136), menu.sprite.localSize);
		Assert.Equal(new Vector3(136, 136, 1), go.GetComponent<BoxCollider>().size);
		// The menu lands at (50, 100), 50 units right of the pointer.
		Assert.True(Vector3.Distance(new Vector3(50, 100, 0), go.transform.position) < 0.01f, go.transform.position.ToString());
		// A click on CloseFromObj hides the menu.
		Ui.Click(0, -200);
		Assert.False(go.activeSelf);
	}

	[Fact]
	public void TheGridChildNearestTheCentreGrowsAndItsCentringIsForwarded()
	{
		UIPanel sv = Ui.Add<UIPanel>("Scroll");
		sv.baseClipRegion = new Vector4(0, 0, 4, 2);
		sv.gameObject.AddComponent<UIScrollView>();
		UIGrid grid = Ui.Add<UIGrid>("Grid", sv.gameObject);
		grid.cellWidth = 0.5f;
		grid.gameObject.AddComponent<UIScaleOnMoveGrid>().OnSwitchCenter = "Event.OnCommanderCentered";
		var kids = new UIWidget[3];
		for (int i = 0; i < 3; i++)
		{
			kids[i] = Ui.Add<UISprite>("C" + i, grid.gameObject);
			// Each child's user data names the event it sends and the payload, so the forwarded
			// events carry that child's Id.
			ObjectUserData.Get(kids[i].gameObject)["CommonEvent"] = "Event.ShowCommander";
			ObjectUserData.Get(kids[i].gameObject)["CommonEvtData"] = Ui.Dict("Id", i);
		}
		Ui.Add<OnCommandCentered>("Commanders").gameObject.AddComponent<OnRecruitCentered>();
		UiCatch c = Ui.Listen("Event.ShowCommander", "Event.SelectScrollCommander");
		Host.Step(); Host.Step();
		// Two frames pass first; the centred child grows to 1.5, while the one half a unit away
		// gets 1.15 and alpha 0.65.
		Assert.Equal(new Vector3(1.5f, 1.5f, 1.5f), kids[0].transform.localScale);
		Assert.Equal(1.15f, kids[1].transform.localScale.x, 3);  // half a unit off centre
		Assert.Equal(0.65f, kids[1].alpha, 3);

		// Moving the grid one cell (0.5) left brings C1 to the centre.
		grid.transform.localPosition = new Vector3(-0.5f, 0, 0);
		Host.Step(); Host.Step();
		EventManager.Fire("Event.OnRecruitCentered", kids[2].gameObject);
		EventManager.Fire("Event.ClickScrollCommander", kids[2].gameObject);
		// One ShowCommander per centred child in turn, then the click on C2 gives
		// SelectScrollCommander with its Id.
		Assert.Equal(new[] { "Event.ShowCommander:0", "Event.ShowCommander:1", "Event.ShowCommander:2", "Event.SelectScrollCommander:2" }, c.Names("Id"));
	}

	[Fact]
	public void ScrollItemsOutsideTheViewAreHiddenAndShownWhenScrolledBack()
	{
		UIPanel panel = Ui.Add<UIPanel>("Panel");
		panel.baseClipRegion = new Vector4(0, 0, 100, 100);
		UIGrid grid = Ui.Add<UIGrid>("Grid", panel.gameObject);
		grid.cellWidth = 50;
		grid.hideInactive = false;  // hidden items keep their places
		grid.gameObject.AddComponent<HideScrollItem>();
		var items = new GameObject[4];
		for (int i = 0; i < 4; i++)
		{
			items[i] = new GameObject("I" + i);
			items[i].transform.parent = grid.transform;
			items[i].AddComponent<BoxCollider>().size = new Vector3(10, 10, 1);
		}
		Host.Step();
		// The expected flags fit items at x 0, 50, 100 and 150 against a view from -50 to 50: I1's
		// collider (45 to 55) still overlaps the edge.
		Assert.Equal(new[] { true, true, false, false }, Array.ConvertAll(items, g => g.activeSelf));
		// The view moves 100 right to 50 to 150, so I0 drops out and I2 and I3 come in.
		panel.clipOffset = new Vector2(100, 0);
		Host.Step();
		Assert.Equal(new[] { false, true, true, true }, Array.ConvertAll(items, g => g.activeSelf));
	}

	[Fact]
	public void DraggingTheListHidesItsMembersUntilCentringEnds()
	{
		Ui.Cam();
		UIPanel sv = Ui.Add<UIPanel>("List");
		sv.baseClipRegion = new Vector4(0, 0, 400, 200);
		sv.gameObject.AddComponent<UIScrollView>();
		UICenterOnChild center = Ui.Add<UICenterOnChild>("Center", sv.gameObject);
		Ui.Add<UISprite>("A", center.gameObject);
		Ui.Add<UISprite>("B", center.gameObject, 150);
		UISprite member = Ui.Add<UISprite>("Info", null, 0, 250);
		UIButton button = Ui.Box<UIButton>("Recruit", 400, 250, 10, 10);
		ActiveObjectOnCenter aoc = Ui.Box<ActiveObjectOnCenter>("DragArea", 0, -250, 400, 100);
		aoc.deactiveMembers = new[] { member.gameObject };
		aoc.disableMembers = new[] { button.gameObject };
		aoc.UICenter = center.gameObject;
		UiCatch c = Ui.Listen("Event.FormRecruitCommander.OnFinishCenter");
		Host.Step();

		// Press in the drag area, move 140 left, release, each on its own frame.
		Ui.Mouse(0, -250, true); Ui.Mouse(-140, -250); Ui.Mouse(-140, -250, false);
		Assert.False(member.gameObject.activeSelf);
		Assert.False(button.isEnabled);
		sv.transform.localPosition = new Vector3(-140, 0, 0);  // where the drag left the list
		// The clip offset moves opposite to the panel, so the visible region stays where it was.
		sv.clipOffset = new Vector2(140, 0);
		// After centring, the member returns at full alpha and one finish event is sent.
		center.Recenter();
		Host.RunFor(2f);
		Assert.True(member.gameObject.activeSelf);
		Assert.Equal(1f, member.alpha, 3);
		Assert.Single(c.Got);
	}

	[Fact]
	public void ALinkClickAndAPopupChoiceAreForwardedAsEvents()
	{
		Ui.Cam();
		UILabel link = Ui.Box<UILabel>("Chat", 0, 0, 200, 40);
		link.text = "won [url=replay/42]replay[/url]";
		link.gameObject.AddComponent<URLOnClick>();
		UILabel plain = Ui.Box<UILabel>("Plain", 0, 100, 200, 40);
		plain.text = "hello";
		plain.gameObject.AddComponent<URLOnClick>();
		UIPopupList popup = Ui.Box<UIPopupList>("Language", 0, -100, 200, 40);
		OnPopupListSelected sel = popup.gameObject.AddComponent<OnPopupListSelected>();
		sel.eventName = "Event.SetLanguage";
		EventDelegate.Add(popup.onChange, sel.OnClick);
		UiCatch c = Ui.Listen("Event.FormMail.PlayReplay", "Event.SetLanguage");

		Ui.Click(0, 0); Ui.Click(0, 100); Ui.Click(0, -100);  // the plain label and a click with no choice send nothing
		// Setting the value fires onChange, and OnClick sends the choice under the key Language.
		popup.value = "CHS";
		Assert.Equal(new[] { "Event.FormMail.PlayReplay:replay/42", "Event.SetLanguage:CHS" }, c.Got.ConvertAll(d =>
			d[0] + ":" + ((Dictionary<object, object>)d[1])[(string)d[0] == "Event.SetLanguage" ? "Language" : "url"]));
		// The payload also names the label clicked.
		Assert.Equal("Chat", ((Dictionary<object, object>)c.Got[0][1])["from"]);
	}

	[Fact]
	public void FollowUiKeepsOneFollowerPerUnitAndHidesItOffScreen()
	{
		// The prefab is written before TestEnv.Start, as TestEnv.Asset requires.
		TestEnv.Asset("UI/HpBar.prefab", "{\"name\":\"HpBar\",\"components\":[{\"type\":\"UISprite\"}]}");
		TestEnv.Start();
		Camera game = Ui.Add<Camera>("Game Camera", null, 0, 0);
		game.transform.position = new Vector3(0, 0, -10);
		UnitWorldUIController ctl = Ui.Add<UnitWorldUIController>("WorldUI");
		ctl.gameCamera = game;
		ctl.uiCamera = Ui.Cam();
		var ship = new GameObject("Ship");
		Transform top = Ui.Add<Transform>("Text_Top", ship, 0, 2);
		GameObject hp = ctl.AddFollowUI("u1", ship, "UI/HpBar", UnitWorldUIController.FollowPoint.Top);
		GameObject second = ctl.AddFollowUI("u1", ship, "UI/HpBar", UnitWorldUIController.FollowPoint.Top);
		GameObject follower = ctl.GetFollowUI("u1", UnitWorldUIController.FollowPoint.Top);
		// Two adds for one unit and point share a single follower, which follows the ship's
		// Text_Top child; no Center follower exists.
		Assert.Same(follower, hp.transform.parent.gameObject);
		Assert.Same(follower, second.transform.parent.gameObject);
		Assert.Same(top, follower.GetComponent<UIFollowTarget>().target);
		Assert.Null(ctl.GetFollowUI("u1", UnitWorldUIController.FollowPoint.Center));
		Host.Step();
		Assert.True(hp.activeSelf);

		var behind = new GameObject("Behind");
		// z -50 is behind the game camera at z -10, which looks along +z, so the point is off
		// screen.
		behind.transform.position = new Vector3(0, 0, -50);
		ctl.UpdateFollowPoint("u1", behind);
		Host.Step();
		Assert.False(hp.activeSelf);
	}

	[Fact]
	public void EscapeClicksTheLastBackButtonUnlessBlocked()
	{
		// A Global object is needed here, the test running without a login.
		new GameObject("Global").AddComponent<Global>();
		var clicks = new List<string>();
		GameObject first = Ui.Add<BackButton>("First").gameObject, second = Ui.Add<BackButton>("Second").gameObject;
		UIEventListener.Get(first).onClick = go => clicks.Add(go.name);
		UIEventListener.Get(second).onClick = go => clicks.Add(go.name);
		GameObject block = Ui.Add<DisableEsc>("Tutorial").gameObject;
		// The DisableEsc object blocks this press; once it is gone the last active back button,
		// Second, gets the click, then First.
		Esc();
		block.SetActive(false);
		Esc();
		second.SetActive(false);
		Esc();
		Assert.Equal(new[] { "Second", "First" }, clicks);
		first.SetActive(false);
		Esc();
		// With no active back button left, Escape opens a UIMessageBox.
		Assert.NotNull(GameObject.Find("UIMessageBox"));
	}

	static void Esc()
	{
		// Down and up fall on separate frames, so the press is seen once.
		Host.SetKey(KeyCode.Escape, true);
		Host.Step();
		Host.SetKey(KeyCode.Escape, false);
		Host.Step();
	}
}
