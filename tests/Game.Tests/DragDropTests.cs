using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Dragging a ship between dock slots, through UICamera's drag input.
public class DragDropTests
{
	public DragDropTests() { TestEnv.Reset(); }

	// A dock slot; its index is set before it wakes, as a scene's would be.
	static ShipDragDropSurface Slot(int index, float x)
	{
		var go = new GameObject("Slot" + index);
		go.SetActive(false);
		go.transform.localPosition = new Vector3(x, 0, 0);
		go.AddComponent<BoxCollider>().size = new Vector3(80, 80, 1);
		ShipDragDropSurface s = go.AddComponent<ShipDragDropSurface>();
		s.index = index;
		go.SetActive(true);
		return s;
	}

	[Fact]
	public void DroppingAShipOnAnotherSlotAsksToMoveItAndTheShipSnapsBack()
	{
		Ui.Cam();
		ShipDragDropSurface from = Slot(1, -100);
		Slot(2, 100);
		var ship = new GameObject("Ship");
		ship.transform.parent = from.transform;
		ship.transform.localPosition = new Vector3(0, 0, -1);
		ship.AddComponent<BoxCollider>().size = new Vector3(60, 60, 1);
		ship.AddComponent<ShipDragDropItem>();
		UiCatch c = Ui.Listen("Event.DockForm.MoveShip");

		Ui.Mouse(-100, 0, true); Ui.Mouse(100, 0);
		Assert.Equal(100f, ship.transform.position.x, 3);
		Assert.False(ship.GetComponent<BoxCollider>().enabled);
		Ui.Mouse(100, 0, false);
		Assert.Equal(new[] { "1>2" }, c.Got.ConvertAll(d => ((Dictionary<object, object>)d[1])["DragIndex"] + ">" + ((Dictionary<object, object>)d[1])["DropIndex"]));
		Assert.Equal(Vector3.zero, ship.transform.localPosition);
		Assert.True(ship.GetComponent<BoxCollider>().enabled);

		// Dropped on nothing: back in its slot, no move asked.
		Ui.Mouse(-100, 0, true); Ui.Mouse(200, 250); Ui.Mouse(200, 250, false);
		Assert.Single(c.Got);
		Assert.Equal(Vector3.zero, ship.transform.localPosition);
	}
}
