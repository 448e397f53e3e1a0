/*
 * Each frame sets a material's self-illumination to twice a ping-pong value, sweeping between 0
 * and 4.
 */
using UnityEngine;
using System;

[Serializable]
public partial class GlowFlash : MonoBehaviour {
	public virtual void Start() {
	}
	
	public virtual void Update() {
		// Uses the previous frame's glowBlink, so the first frame sends 2, from the constructor's
		// 1.
		glowMaterial.SetFloat("_SelfIllumination", (2f * glowBlink));
		glowBlink = Mathf.PingPong((Time.time * scale), 2f);
	}
	
	public virtual void Main() {
	}
	
	public GlowFlash() {
		glowBlink = 1f;
		scale = 6f;
	}
	
}
