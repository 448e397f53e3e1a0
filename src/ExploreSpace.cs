/*
 * Switches the scene between a city camera rig and a separate explore camera, and builds the
 * flagship that the explore camera follows. City rig state is captured into CameraData snapshots
 * and written back, so leaving the city and returning restores the view, while a second snapshot
 * places the same rig over the space base. Each switch saves the current city view first, unless
 * IsBadPos reports the rig parked off-map or at the space-base root.
 */
using UnityEngine;
using System.Collections.Generic;

public class ExploreSpace:MonoBehaviour
{
	public string shipHull;
	public string[] shipPart;
	public GameObject exploreCamera;
	public GameObject CityCamera;
	public GameObject UICamera;
	public float shipEffectTime = 0.3f;

	ShipObject ship;
	CameraData CityCameraData;
	CameraData SpaceBaseCameraData;
	/// <summary>
	/// Flat copy of a rig's pose, clip planes, FOV and GameCamera limits; the cameraScript fields
	/// mirror GameCamera.MinFar, MaxFar and MoveRange.
	/// </summary>
	class CameraData
	{
		public Vector3 cameraNodePosition;
		public Quaternion cameraNodeRotation;
		public Vector3 pitchNodePosition;
		public Quaternion pitchNodeRotation;
		public Vector3 cameraPosition;
		public Quaternion cameraRotation;
		public float cameraNear;
		public float cameraFar;
		public float cameraFOV;
		public float cameraScriptMinFar;
		public float cameraScriptMaxFar;
		public float cameraScriptX;
		public float cameraScriptY;
		public float cameraScriptW;
		public float cameraScriptH;
	}

	void Start()
	{
		initCityCameraData();
	}

	void initCityCameraData()
	{
		CityCameraData = getCameraData(CityCamera);

		// Starts as a copy of the city rig, then moves the root to x = -20000 with a 500 x 500
		// move range centred on it.
		SpaceBaseCameraData = getCameraData(CityCamera);
		SpaceBaseCameraData.cameraNodePosition = new Vector3(-20000, 0, 0);
		SpaceBaseCameraData.cameraScriptX = -20250;
		SpaceBaseCameraData.cameraScriptY = -250;
		SpaceBaseCameraData.cameraScriptW = 500;
		SpaceBaseCameraData.cameraScriptH = 500;
		SpaceBaseCameraData.cameraFOV = 60;
		// In GameCamera the main camera's local y is the Far distance, so the space-base view
		// starts 300 units out.
		SpaceBaseCameraData.cameraPosition.y = 300;
	}

	public void setFlagShip(string hull, Dictionary<object, object> parts)
	{
		if (ship)
		{
			GameObject.Destroy(ship.gameObject);
		}

		var go = new GameObject();
		go.name = "Ship";
		ship = go.AddComponent<ShipObject>();
		ship.initBody(hull);

		// Only the values are used and the keys are ignored; a value that is not a string reaches
		// addPart as null.
		foreach (var part in parts)
		{
			ship.addPart(part.Value as string);
		}

		var trans = ship.transform;
		trans.parent = this.transform;
		trans.localPosition = Vector3.zero;
		trans.localRotation = Quaternion.identity;
		trans.localScale = Vector3.one;
		ship.shipEffectTime = shipEffectTime;

		var sc = exploreCamera.GetComponent<SU_CameraFollow>();
		sc.target = trans;
	}
	void Update()
	{
	}

	/// <summary>
	/// Reads a GameCamera root, its child PitchNode and that node's child Main Camera; the root
	/// pose is in world space, the two children's in local space.
	/// </summary>
	CameraData getCameraData(GameObject cameraNode)
	{
		CameraData data = new CameraData();

		data.cameraNodePosition = cameraNode.transform.position;
		data.cameraNodeRotation = cameraNode.transform.rotation;

		GameCamera gc = cameraNode.GetComponent<GameCamera>();
		data.cameraScriptMinFar = gc.MinFar;
		data.cameraScriptMaxFar = gc.MaxFar;
		data.cameraScriptX = gc.MoveRange.x;
		data.cameraScriptY = gc.MoveRange.y;
		data.cameraScriptW = gc.MoveRange.width;
		data.cameraScriptH = gc.MoveRange.height;

		GameObject pitchNode = cameraNode.transform.Find("PitchNode").gameObject;
		data.pitchNodePosition = pitchNode.transform.localPosition;
		data.pitchNodeRotation = pitchNode.transform.localRotation;

		GameObject cameraObj = pitchNode.transform.Find("Main Camera").gameObject;

		data.cameraPosition = cameraObj.transform.localPosition;
		data.cameraRotation = cameraObj.transform.localRotation;

		Camera c = cameraObj.GetComponent<Camera>();
		data.cameraNear = c.nearClipPlane;
		data.cameraFar = c.farClipPlane;
		data.cameraFOV = c.fieldOfView;

		return data;
	}

	/// <summary>
	/// Writes a snapshot back in the same hierarchy order as getCameraData. The main camera's local
	/// position is restored before SetFOV, so the view height SetFOV derives from Far uses the
	/// restored distance.
	/// </summary>
	void applyCameraData(GameObject cameraNode, CameraData cd, bool isShowSkyBox, bool isActiveControl)
	{
		cameraNode.transform.position = cd.cameraNodePosition;
		cameraNode.transform.rotation = cd.cameraNodeRotation;

		GameCamera gc = cameraNode.GetComponent<GameCamera>();
		gc.MinFar = cd.cameraScriptMinFar;
		gc.MaxFar = cd.cameraScriptMaxFar;
		gc.MoveRange.x = cd.cameraScriptX;
		gc.MoveRange.y = cd.cameraScriptY;
		gc.MoveRange.width = cd.cameraScriptW;
		gc.MoveRange.height = cd.cameraScriptH;

		GameObject pitchNode = cameraNode.transform.Find("PitchNode").gameObject;
		pitchNode.transform.localPosition = cd.pitchNodePosition;
		pitchNode.transform.localRotation = cd.pitchNodeRotation;

		GameObject mainCamera = pitchNode.transform.Find("Main Camera").gameObject;

		mainCamera.transform.localPosition = cd.cameraPosition;
		mainCamera.transform.localRotation = cd.cameraRotation;

		Camera c = mainCamera.GetComponent<Camera>();
		c.nearClipPlane = cd.cameraNear;
		c.farClipPlane = cd.cameraFar;
		c.fieldOfView = cd.cameraFOV;
		gc.SetFOV(cd.cameraFOV);

		// The city mode uses no skybox with control on, and the space base uses the reverse.
		gc.setActiveControl(isActiveControl);

		Skybox sb = mainCamera.GetComponent<Skybox>();
		sb.enabled = isShowSkyBox;
	}

	public enum MoveType
	{
		Time,
		Speed,
	}
	public void switchToCity()
	{
		CityCamera.SetActive(true);
		exploreCamera.SetActive(false);
		// Covers a switch that arrives before Start has taken the first snapshot.
		if (CityCameraData == null)
		{
			initCityCameraData();
		}
		applyCameraData(CityCamera, CityCameraData, false, true);
	}
	public void switchToExplore()
	{
		if (!IsBadPos())
		{
			CityCameraData = getCameraData(CityCamera);
		}
		// Parks the rig at the off-map marker that IsBadPos recognises, so the next switch does
		// not save this spot as the city view.
		CityCamera.transform.position = new Vector3(-100000, -100000, -100000);
		CityCamera.SetActive(false);
		exploreCamera.SetActive(true);
	}
	public void switchToSpaceBase()
	{
		if (!IsBadPos() )
		{
			CityCameraData = getCameraData(CityCamera);
		}
		CityCamera.SetActive(true);
		exploreCamera.SetActive(false);
		applyCameraData(CityCamera, SpaceBaseCameraData, true, false);
	}
	public void switchToGVG()
	{
		if (!IsBadPos())
		{
			CityCameraData = getCameraData(CityCamera);
		}
		CityCamera.transform.position = new Vector3(-100000, -100000, -100000);
		// Unlike switchToExplore, the parked city rig stays active and the explore camera is
		// turned off.
		CityCamera.SetActive(true);
		exploreCamera.SetActive(false);
	}

	public void go(float far)
	{
		ship.move(new Vector3(0, 0, far));
	}

	private bool IsBadPos()
	{
		// Uses exact component equality: the result is true for the parked marker (-100000 on each
		// axis) or the space-base root (-20000, 0, 0), and false for any other position.
		if (!CityCamera.transform.position.Equals(new Vector3(-100000, -100000, -100000)) )
		{
			if (!CityCamera.transform.position.Equals(new Vector3(-20000, 0, 0)) )
			{
				return false;
			}
		}

		return true;
	}
}
