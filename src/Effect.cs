/*
 * Plays and stops one of three scene particle effects at a building, using the instance that Awake
 * registers as LastInstance. Types 1, 2 and 3 pick effect_research, effect_upgrade_complete and
 * effect_dome; any other type does nothing. Play moves the chosen object to the building and
 * starts every particle system beneath it, and Stop halts them.
 */
using UnityEngine;

public class Effect : MonoBehaviour {
	public GameObject effect_research;
	public GameObject effect_upgrade_complete;
	public GameObject effect_dome;
	private static Effect mInst;
	public static Effect LastInstance {
		get {
			return mInst;
		}
	}

	void Awake() {
		// The last instance to wake becomes LastInstance.
		mInst = this;
	}

    public void Play(int type, Transform building) {
		Transform point = UnitWorldUIController.GetPoint(building.gameObject, UnitWorldUIController.FollowPoint.Center);
		// A missing Center point stops playback, yet the effect is placed at the building's own
		// position rather than at that point.
		if (point == null) return;
		
		GameObject effect = null;
		switch(type) {
		case 1:
  		  effect = effect_research;
  		  break;
		case 2:
   		  effect = effect_upgrade_complete;
  		  break;
		case 3:
			effect = effect_dome;
			break;
		}
		if (effect) {
            effect.transform.position = new Vector3(building.position.x, building.position.y, building.position.z);
			ParticleSystem[] pses = effect.GetComponentsInChildren<ParticleSystem>();
			for(int i = 0; i < pses.Length; i++) {
				pses[i].Play();
			}
		}
	}
	
	public void Stop(int type) {
		GameObject effect = null;
		switch(type) {
		case 1:
			effect = effect_research;
			break;
		case 2:
			effect = effect_upgrade_complete;
			break;
		case 3:
			effect = effect_dome;
			break;
		}
		if (effect) {
			ParticleSystem[] pses = effect.GetComponentsInChildren<ParticleSystem>();
			for(int i = 0; i < pses.Length; i++) {
				pses[i].Stop();
			}
		}
	}
}
