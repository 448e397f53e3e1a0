using UnityEngine;

//! Allows easy globabl scaling of particle systems
/*! Should be self-explainatory =) Especially for particle effect artists. */
public class Scale : MonoBehaviour {
	//! The scaling factor
	public float size = 2.0f;
	
	//! Whether to scale the size of the particles
	public bool isScaleSize = true;
	
	//! Whether to scale the lifetime of the particles
	public bool isScaleLifeTime = true;
	
	//! Whether to scale the speed of the particles
	public bool isScaleSpeed = true;
	
	//! The first color the particles will attain
	public Color mColor = Color.red;
	
	// Use this for initialization
	void Start () {
		
		//Particle system scaling controls
		ParticleSystem[] systems = GetComponentsInChildren<ParticleSystem>();
		// Runs once in Start; scaling is multiplied onto the values already set, so a second run
		// would scale again.
		for (int i = 0; i < systems.Length; i++)
		{
			if (isScaleSize)
				systems[i].startSize *= size;
			if (isScaleLifeTime)
				systems[i].startLifetime *= size;
			if (isScaleSpeed)
				systems[i].startSpeed *= size;
		}
		
		//Particle animator scaling controls (Colors)
		ParticleAnimator[] animators = GetComponentsInChildren<ParticleAnimator>();
		for (int i = 0; i < animators.Length; i++)
		{
			Color[] colors = animators[i].colorAnimation;
			// Every colour key gets mColor, so the particles keep one colour over their whole
			// life.
			colors[4] = mColor;
			colors[3] = mColor;
			colors[4] = mColor;
			colors[2] = mColor;
			colors[1] = mColor;
			colors[0] = mColor;
			// colorAnimation returns a copy, so the changed array has to be written back.
			animators[i].colorAnimation = colors;
		}
	}
	
	// Update is called once per frame
	void Update () {

	}
}
