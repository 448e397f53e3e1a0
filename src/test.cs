/*
 * Drives a manual weapon test: Start builds a BattleObject from ins, places it at the origin, aims
 * the main camera at it and mounts one part per item_list entry as Weapon0, Weapon1 and so on.
 * Each GUI button fires its weapon at target.
 */
using UnityEngine;
using System.Collections.Generic;

public class test : MonoBehaviour {
	private BattleObject battleObject = null;
	public GameObject ins;
	public GameObject target;
	public GameObject[] item_list = new GameObject[2]{null, null};
	public GameObject[] effect_list = new GameObject[2]{null, null};
	
	/// <summary>
	/// Aim direction per weapon index, seeded to (1,0) in Start; keys exist only for indices below
	/// item_list.Length.
	/// </summary>
	private Dictionary<int, Vector2> aims = new Dictionary<int, Vector2>();
	
	// Use this for initialization
	void Start () {
		battleObject = new BattleObject("-1");
		battleObject.initBody(ins.name);
		battleObject.setPosition(0,0,0,0);
		GameObject.Find("Main Camera").transform.LookAt(battleObject.instance.transform);
		for (int i=0; i<item_list.Length; ++i){
			battleObject.addPart(item_list[i].name, "Weapon" + i.ToString());
			aims[i] = new Vector2(1,0);
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Standard counterclockwise 2D rotation; the angle is in radians, so rotating (1,0) by pi/2
	/// gives about (0,1).
	/// </summary>
	public Vector2 rotate(Vector2 v, float radians){
		float x = v.x*Mathf.Cos(radians) - v.y*Mathf.Sin(radians);
		float y = v.x*Mathf.Sin(radians) + v.y*Mathf.Cos(radians);

  		return new Vector2(x,y);
	}
	
	void OnGUI(){
		if (GUI.Button(new  Rect(10,10,100,50), "攻击" + 0.ToString())){
			int n = 0;
			if (aims.ContainsKey(n)){
				Vector2 v = aims[n];
				aims[n] = rotate(v, 15f);
				battleObject.attack("Weapon" + n.ToString(), target, 0);
			}

		}
		if (GUI.Button(new  Rect(10,70,100,50), "攻击" + 1.ToString())){
			int n = 1;
			if (aims.ContainsKey(n)){
				Vector2 v = aims[n];
				aims[n] = rotate(v, 15f);
				battleObject.attack("Weapon" + n.ToString(), target, 0);
			}

		}
		// With the default two-entry item_list, keys 2 and 3 never exist, so this button and the
		// next do nothing.
		if (GUI.Button(new  Rect(10,130,100,50), "攻击" + 2.ToString())){
			int n = 2;
			if (aims.ContainsKey(n)){
				Vector2 v = aims[n];
				aims[n] = rotate(v, 15f);
				battleObject.attack("Weapon" + n.ToString(), target, 0);
			}

		}
		if (GUI.Button(new  Rect(10,190,100,50), "攻击" + 3.ToString())){
			int n = 3;
			if (aims.ContainsKey(n)){
				Vector2 v = aims[n];
				aims[n] = rotate(v, 15f);
				battleObject.attack("Weapon" + n.ToString(), target, 0);
			}

		}
	}
}
