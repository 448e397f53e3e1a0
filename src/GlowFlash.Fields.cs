using UnityEngine;

/// <summary>
/// The inspector fields of GlowFlash: the material whose self-illumination blinks, the current
/// blink value (0 to 2) and the blink speed.
/// </summary>
public partial class GlowFlash {
	public Material glowMaterial;
	public float glowBlink;
	public float scale;
}
