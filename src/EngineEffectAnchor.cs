/*
 * Lets other code start, stop and drive a particle effect mounted at one of the named Slot
 * positions, using the ParticleSystem and Animator found on the same object at Start.
 */
using UnityEngine;

public class EngineEffectAnchor:MonoBehaviour
{
	public enum Slot
	{
		FL,
		FR,
		BL,
		BR,
		B,
		_LastDoNotUse,
	}
	public Slot slot;
	ParticleSystem mPS;
	Animator mAni;

	public static string SlotToString(Slot s)
	{
		return s.ToString();
	}
	public static Slot StringToSlot(string s)
	{
		// Enum.Parse is case-sensitive and throws for any name that is not a Slot member.
		return (Slot)System.Enum.Parse(typeof(Slot), s);
	}

	void Start()
	{
		mPS = GetComponent<ParticleSystem>();
		mAni = GetComponent<Animator>();
	}

	void Update()
	{
	}

	public void Play()
	{
		if (mPS && !mPS.isPlaying)
		{
			mPS.Play();
		}
	}

	public void Stop()
	{
		if (mPS && !mPS.isStopped)
		{
			mPS.Stop();
		}
	}

	public void setDirection(float f)
	{
		if (mAni)
		{
			// The sign is dropped, so values of -0.5 and 0.5 both set Power to 0.5.
			mAni.SetFloat("Power", Mathf.Abs(f));
		}
	}
}
