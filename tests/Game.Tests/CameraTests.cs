using System.Collections;
using System.Reflection;
using UnityEngine;
using Xunit;

// Map and battle cameras driven by touches, mouse and scroll through NGUI's UICamera.
public class CameraTests
{
	public CameraTests()
	{
		TestEnv.Reset();
		// The gesture tracker is static; a test that failed mid-drag must not leave its touches to the next.
		((IList)typeof(DetectNGUIInputForCamera).GetField("mTouchs", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
	}

	// A scene's camera rig (root, pitch node, camera) with the controller T on the root, the UI event camera,
	// and the background B that takes the input no widget takes.
	static T Scene<T, B>() where T : MonoBehaviour where B : MonoBehaviour
	{
		new GameObject("UI Root").AddComponent<Camera>().gameObject.AddComponent<UICamera>();
		new GameObject("Background").AddComponent<B>();
		var rig = new GameObject("Camera Rig");
		var pitch = new GameObject("PitchNode");
		pitch.transform.parent = rig.transform;
		new GameObject("Main Camera").AddComponent<Camera>().transform.parent = pitch.transform;
		return rig.AddComponent<T>();
	}

	static GameCamera City()
	{
		var gc = Scene<GameCamera, CityBackground>();
		gc.MoveRange = new Rect(0, -100, 200, 200);
		Host.Step();
		return gc;
	}

	static Touch Finger(int id, Vector2 p) { return new Touch { fingerId = id, position = p, phase = TouchPhase.Moved }; }

	// Fingers pressed at from[i] move in steps to from[i] + by[i], then lift.
	static void Drag(Vector2[] from, Vector2[] by, int steps = 4)
	{
		for (int s = 0; s <= steps; s++)
		{
			var t = new Touch[from.Length];
			for (int i = 0; i < from.Length; i++) t[i] = Finger(i, from[i] + by[i] * s / steps);
			Host.SetTouches(t);
			Host.Step();
		}
		Host.SetTouches();
		Host.Step();
	}

	static void MouseDrag(Vector2 by)
	{
		Host.SetMousePosition(new Vector3(480, 320, 0));
		Host.SetMouseButton(0, true);
		Host.Step();
		Host.SetMousePosition(new Vector3(480 + by.x, 320 + by.y, 0));
		Host.Step();
		Host.SetMouseButton(0, false);
		Host.Step();
	}

	static void Scroll(float delta)
	{
		Host.SetAxis("Mouse ScrollWheel", delta);
		Host.Step();
		Host.SetAxis("Mouse ScrollWheel", 0);
	}

	static float Far(MonoBehaviour c) { return c.GetComponentInChildren<Camera>().transform.localPosition.y; }

	[Fact]
	public void MouseDragPansTheMapAndScrollZooms()
	{
		GameCamera gc = City();
		// A drag of a tenth of the screen height moves a tenth of the ground in view (350 * tan 7.5° * 2);
		// the map looks back (yaw -180), so the camera moves along +x as the mouse moves right.
		MouseDrag(new Vector2(64, 0));
		Assert.Equal(80f + 9.216f, gc.transform.position.x, 2);
		// Released, the mouse is no longer tracked: a second drag pans again instead of pinching.
		MouseDrag(new Vector2(64, 0));
		Assert.Equal(80f + 18.43f, gc.transform.position.x, 1);
		Assert.Equal(-16f, gc.transform.position.z, 3);
		Assert.Equal(350f, Far(gc));

		Scroll(0.1f);
		Assert.Equal(280f, Far(gc), 3);
	}

	// With Shift held a drag turns the map by 0.7 of its x pixels; with Alt it zooms by its y pixels / 100 * 2.
	[Theory]
	[InlineData(KeyCode.LeftShift, -180f + 44.8f, 350f)]
	[InlineData(KeyCode.LeftAlt, -180f, 280f)]
	public void ModifierKeysTurnOrZoomADrag(KeyCode key, float yaw, float far)
	{
		GameCamera gc = City();
		Host.SetKey(key, true);
		MouseDrag(new Vector2(64, 10));
		Assert.Equal(yaw, gc.Yaw, 3);
		Assert.Equal(far, Far(gc), 3);
		Assert.Equal(new Vector3(80, 0, -16), gc.transform.position);
	}

	// The scroll zoom stays within MinFar..MaxFar.
	[Theory]
	[InlineData(-1f, 1000f)]
	[InlineData(0.6f, 0f)]
	public void ScrollZoomStopsAtItsLimits(float delta, float far)
	{
		GameCamera gc = City();
		Scroll(delta);
		Assert.Equal(far, Far(gc));
	}

	// A pan stops at the edges of MoveRange: x within xMin..xMax, world z within yMin..yMax.
	[Theory]
	[InlineData(1, 200f, 100f)]
	[InlineData(-1, 0f, -100f)]
	public void PanStopsAtTheMoveRange(int sign, float x, float z)
	{
		GameCamera gc = City();
		MouseDrag(new Vector2(sign * 900, sign * 1000));
		Assert.Equal(new Vector3(x, 0, z), gc.transform.position);
	}

	[Fact]
	public void DisabledControlIgnoresDragAndScroll()
	{
		GameCamera gc = City();
		gc.setActiveControl(false);
		MouseDrag(new Vector2(64, 64));
		Scroll(0.2f);
		Assert.Equal(new Vector3(80, 0, -16), gc.transform.position);
		Assert.Equal(350f, Far(gc));
	}

	// Two fingers spreading zoom in; a twist turns the map only once it passes 40 degrees.
	[Theory]
	[InlineData(10f, false)]
	[InlineData(60f, true)]
	public void PinchZoomsAndTwistTurnsPastAThreshold(float degrees, bool turns)
	{
		GameCamera gc = City();
		Vector2 c = new Vector2(480, 320);
		Drag(new[] { c - new Vector2(100, 0), c + new Vector2(100, 0) }, new[] { new Vector2(-60, 0), new Vector2(60, 0) });
		Assert.True(Far(gc) < 350f, "far " + Far(gc));
		Assert.Equal(-180f, gc.Yaw);

		var from = new[] { c - new Vector2(100, 0), c + new Vector2(100, 0) };
		Vector2 turned = new Vector2(Mathf.Cos(degrees * Mathf.Deg2Rad), Mathf.Sin(degrees * Mathf.Deg2Rad)) * 100;
		Drag(from, new[] { c - turned - from[0], c + turned - from[1] }, 20);
		Assert.Equal(turns, gc.Yaw != -180f);
	}

	// On the battle map one finger turns the yaw by half its horizontal move; two moving together tilt the pitch.
	[Theory]
	[InlineData(1, 60f, 0f, 100f, -75f)]
	[InlineData(2, 0f, 60f, 70f, -45f)]
	public void BattleCameraTurnsAndTilts(int fingers, float dx, float dy, float yaw, float pitch)
	{
		var bc = Scene<BattleCamera, BattleBackGround>();
		Host.Step();
		var from = new[] { new Vector2(380, 320), new Vector2(580, 320) };
		Vector2 by = new Vector2(dx, dy);
		Drag(fingers == 1 ? new[] { from[0] } : from, fingers == 1 ? new[] { by } : new[] { by, by }, 1);
		Assert.Equal(yaw, bc.Yaw, 3);
		Assert.Equal(pitch, bc.Pitch, 3);
	}

	// Polled touch input: a one-finger move is a share of the screen height; a jump far beyond the finger's own
	// delta is dropped; the wheel alone is a zoom.
	[Fact]
	public void DetectTouchMovementReadsTouchesAndWheel()
	{
		Host.SetTouches(new Touch { position = new Vector2(100, 100), phase = TouchPhase.Began });
		DetectTouchMovement.Calculate();
		Host.SetTouches(new Touch { position = new Vector2(164, 100), deltaPosition = new Vector2(64, 1), phase = TouchPhase.Moved });
		DetectTouchMovement.Calculate();
		Assert.Equal(new Vector2(0.1f, 0f), DetectTouchMovement.movePercentDelta);
		Host.SetTouches(new Touch { position = new Vector2(900, 100), deltaPosition = new Vector2(2, 1), phase = TouchPhase.Moved });
		DetectTouchMovement.Calculate();
		Assert.Equal(Vector2.zero, DetectTouchMovement.movePercentDelta);

		Host.SetTouches();
		Host.SetAxis("Mouse ScrollWheel", 0.25f);
		DetectTouchMovement.Calculate();
		Assert.Equal((1f, 0.25f), (DetectTouchMovement.pinchDistanceDelta, DetectTouchMovement.pinchPercentDelta));
	}
}
