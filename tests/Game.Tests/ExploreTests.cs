/*
 * Tests explore space driven from a Lua script through the CityEngine library: building the
 * flagship from prefabs, flying and turning it, switching between the city camera rig and the
 * explore camera, and showing rewards. Explore registers the prefab assets and script, logs in,
 * builds the scene objects, waits one frame and runs the script. It fills the static fields that
 * the Ship and Firing helpers and each test then read, so every test calls Explore before anything
 * else. Do runs further Lua in the same state.
 */
using System;
using UnityEngine;
using Xunit;

// Explore space and the flagship, driven from Lua through CityEngine.
public class ExploreTests
{
    public ExploreTests() { TestEnv.Reset(); }

    /// <summary>
    /// These are set again by each Explore call and point at that test's objects.
    /// </summary>
    static ExploreSpace space;
    static GameObject cityRig, mainCam;

    /// <summary>
    /// Builds the JSON for one engine child named after its slot. Its ParticleSystem does not play
    /// on awake, so only engines the ship starts are reported by Firing. The JSON uses single
    /// quotes, which the caller replaces.
    /// </summary>
    static string Engine(string slot) { return "{'name':'" + slot + "','components':[{'type':'ParticleSystem','fields':{'playOnAwake':false}},{'type':'EngineEffectAnchor','fields':{'slot':'" + slot + "'}}]}"; }

    // Logs in, builds the explore scene's objects (city camera rig, explore camera, rewards, a planet) and runs the script.
    static LuaRunner Explore(string script)
    {
        // The hull has the five engine slots FL, FR, BL, BR and B. The single quotes become double
        // quotes to make valid JSON.
        TestEnv.Asset("Ships/Hull.prefab", ("{'name':'Hull','children':[" + string.Join(",", Array.ConvertAll(new[] { "FL", "FR", "BL", "BR", "B" }, Engine)) + "]}").Replace('\'', '"'));
        TestEnv.Asset("Ships/Gun.prefab", "{\"name\":\"Gun\"}");
        TestEnv.Asset("Ships/Hull2.prefab", "{\"name\":\"Hull2\"}");
        // The test's code runs after CE is bound to the CityEngine library.
        TestEnv.Script("explore", "CE = require 'CityEngine.cs'\n" + script);
        TestEnv.Start();

        cityRig = new GameObject("CityCamera");
        // The rig stays inactive until its GameCamera has its MoveRange, so the component wakes
        // with that range already set, as a scene's would.
        cityRig.SetActive(false);
        var pitch = new GameObject("PitchNode");
        pitch.transform.parent = cityRig.transform;
        mainCam = new GameObject("Main Camera");
        mainCam.transform.parent = pitch.transform;
        mainCam.AddComponent<Camera>();
        mainCam.AddComponent<Skybox>();
        // This range is what the space base test expects to get back after returning to the city
        // view.
        cityRig.AddComponent<GameCamera>().MoveRange = new Rect(0, -100, 200, 200);
        cityRig.SetActive(true);
        var explore = new GameObject("ExploreCamera");
        explore.AddComponent<Camera>();
        explore.AddComponent<SU_CameraFollow>();
        // It starts inactive; switching to explore activates it, and switching to the city
        // deactivates it again.
        explore.SetActive(false);
        space = new GameObject("ExploreSpace").AddComponent<ExploreSpace>();
        space.CityCamera = cityRig;
        space.exploreCamera = explore;
        var ui = new GameObject("UI Root");
        ui.AddComponent<UIRoot>();
        GameObject rewards = NGUITools.AddChild(ui);
        rewards.AddComponent<DisplayHUDText>();
        rewards.AddComponent<ExploreRewards>();
        // The planet has a y rotation, so the first test can check that its yaw has changed after
        // the flights.
        new GameObject("Planet").AddComponent<SU_Planet>().planetRotation = new Vector3(0, 30, 0);

        Host.Step();
        return TestEnv.RunScript("Scripts/explore.lua");
    }

    /// <summary>
    /// Fails the test unless the code runs with LUA_OK.
    /// </summary>
    static void Do(LuaRunner r, string code) { Assert.Equal(UniLua.ThreadStatus.LUA_OK, r.Lua.L_DoString(code)); }

    static ShipObject Ship() { return space.transform.Find("Ship").GetComponent<ShipObject>(); }

    /// <summary>
    /// Returns the slots of the engines whose particle system is playing, joined by commas in child
    /// order. It returns "" when none are playing and "FL,BR" during a right turn.
    /// </summary>
    static string Firing(ShipObject ship)
    {
        var on = Array.FindAll(ship.GetComponentsInChildren<EngineEffectAnchor>(), e => e.GetComponent<ParticleSystem>().isPlaying);
        return string.Join(",", Array.ConvertAll(on, e => e.slot.ToString()));
    }

    [Fact]
    public void ScriptBuildsTheFlagshipFliesItAndShowsRewards()
    {
        LuaRunner r = Explore("CE.SetFlagShip('Ships/Hull.prefab', {'Ships/Gun.prefab'}) CE.SwitchToExplore() CE.GoExplore(300) CE.ShowExploreRewards('+100 Gold')");
        Assert.False(TestEnv.Logged("Error"), string.Join("\n", TestEnv.Logs));
        ShipObject ship = Ship();
        Assert.NotNull(ship.transform.Find("Hull(Clone)/Gun(Clone)"));
        Assert.Same(ship.transform, space.exploreCamera.GetComponent<SU_CameraFollow>().target);
        Assert.Equal((false, true), (cityRig.activeSelf, space.exploreCamera.activeSelf));
        Assert.Equal("+100 Gold", ExploreRewards.LastInstance.GetComponentInChildren<UILabel>().text);

        // Straight ahead: no turn, the back engine flies it there at 100 a second.
        Host.RunFor(1f);
        // The ship flies straight ahead at 100 a second, so after one second z is near 100, within
        // the 90 to 110 window.
        Assert.InRange(ship.transform.localPosition.z, 90f, 110f);
        Assert.Equal("B", Firing(ship));
        // 3.1 seconds in total is past the 3 seconds needed to cover 300, so the ship has arrived
        // and no engine fires.
        Host.RunFor(2.1f);
        Assert.Equal((0f, ""), ((float)Math.Round(Vector3.Distance(new Vector3(0, 0, 300), ship.transform.localPosition), 3), Firing(ship)));

        // Back to 100: it turns round first on its side engines, then flies.
        Do(r, "CE.GoExplore(100)");
        // One frame is enough for the turn to start on the side engines.
        Host.Step();
        Assert.Equal("FL,BR", Firing(ship));
        Host.RunFor(0.4f);
        Assert.Equal("B", Firing(ship));
        // The ship's forward now points down -z, so it has turned round.
        Assert.Equal(-1f, (ship.transform.localRotation * Vector3.forward).z, 3);
        Host.RunFor(2.1f);
        // Going from 300 to 100 at 100 a second takes 2 seconds, which the 2.1 covers.
        Assert.Equal(0f, Vector3.Distance(new Vector3(0, 0, 100), ship.transform.localPosition), 3);
        Assert.InRange(GameObject.Find("Planet").transform.eulerAngles.y, 100f, 200f);

        // Back to the city view the rig had.
        Do(r, "CE.SwitchToCity()");
        Assert.Equal((true, false), (cityRig.activeSelf, space.exploreCamera.activeSelf));
        Assert.Equal(new Vector3(80, 0, -16), cityRig.transform.position);
    }

    // Front-left and back-right engines turn it right (the main test's turn), the others left.
    [Fact]
    public void ALeftTurnUsesTheOtherSideEngines()
    {
        // No parts are listed, so only the hull is built.
        Explore("CE.SetFlagShip('Ships/Hull.prefab', {})");
        ShipObject ship = Ship();
        // The order is given straight to the ShipObject, not through Lua, toward -x, which is a
        // left turn.
        ship.move(new Vector3(-100, 0, 0));
        Host.Step();
        Assert.Equal("FR,BL", Firing(ship));
        Host.RunFor(2f);
        Assert.Equal(0f, Vector3.Distance(new Vector3(-100, 0, 0), ship.transform.localPosition), 3);
        // The ship ends up facing -x.
        Assert.Equal(-1f, (ship.transform.localRotation * Vector3.forward).x, 3);
    }

    [Fact]
    public void ANewOrderOrShipReplacesTheOldOne()
    {
        LuaRunner r = Explore("CE.SetFlagShip('Ships/Hull.prefab', {}) CE.GoExplore(300)");
        Host.RunFor(0.5f);
        // This arrives about half way into the first flight and must replace it.
        Do(r, "CE.GoExplore(-100)");
        Host.RunFor(5f);
        Assert.Equal(0f, Vector3.Distance(new Vector3(0, 0, -100), Ship().transform.localPosition), 3);
        Do(r, "CE.SetFlagShip('Ships/Hull2.prefab', {})");
        Host.Step();
        // The old ship is gone, so the space holds only the new one.
        Assert.Equal(1, space.transform.childCount);
        Assert.NotNull(Ship().transform.Find("Hull2(Clone)"));
        // A missing prefab raises a Lua error, and its message is left on top of the stack.
        Assert.False(r.Lua.L_DoString("CE.SetFlagShip('Ships/None.prefab', {})") == UniLua.ThreadStatus.LUA_OK);
        Assert.Contains("ShipObject: load faild", r.Lua.ToString(-1));
    }

    // The space base view has its own layout; leaving it through explore space still returns to the city view.
    [Fact]
    public void SpaceBaseLayoutIsNotTakenForTheCityView()
    {
        LuaRunner r = Explore("CE.SwitchToSpaceBase()");
        var gc = cityRig.GetComponent<GameCamera>();
        Assert.Equal(new Vector3(-20000, 0, 0), cityRig.transform.position);
        Assert.Equal(new Vector2(-20000, 0), gc.MoveRange.center);
        // The space base layout uses a field of view of 60, a camera height of 300 and the skybox
        // on.
        Assert.Equal((60f, 300f, true), (mainCam.GetComponent<Camera>().fieldOfView, mainCam.transform.localPosition.y, mainCam.GetComponent<Skybox>().enabled));
        Do(r, "CE.SwitchToExplore() CE.SwitchToCity()");
        Assert.Equal(new Vector3(80, 0, -16), cityRig.transform.position);
        // After explore and city, the city layout is back: field of view 15, height 350 and skybox
        // off. The space base values were not kept as the city view.
        Assert.Equal((15f, 350f, false), (mainCam.GetComponent<Camera>().fieldOfView, mainCam.transform.localPosition.y, mainCam.GetComponent<Skybox>().enabled));
        Assert.Equal(new Rect(0, -100, 200, 200), gc.MoveRange);
    }
}
