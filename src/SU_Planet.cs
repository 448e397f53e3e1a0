/*
 * Spins the attached object each frame by planetRotation degrees per second on each axis, first
 * applying a random multiple (1 to 36499) of that rotation when randomOnStart is set.
 */
using UnityEngine;

public class SU_Planet : MonoBehaviour
{
	
	//	Private members
	private Transform	_cacheTransform;
	
	//	Public member data
	public Vector3		planetRotation;
	public bool 		randomOnStart;
	
	void Start ()
	{
		_cacheTransform = transform;
		if (randomOnStart && _cacheTransform != null)
		{
			_cacheTransform.Rotate(planetRotation * Random.Range(1, 36500));
		}
	}
	
	void Update ()
	{
		if (_cacheTransform != null)
		{
			_cacheTransform.Rotate(planetRotation * Time.deltaTime);
		}
	}
}
