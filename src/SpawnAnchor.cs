/*
 * Fire point for shots and effects. shoot starts a coroutine that plays an optional delay sound,
 * waits bulletDelay seconds and plays the shot sound. It then spawns a new GameObject with a
 * Tracer that carries bulletPrefab from this transform to a target object or point over
 * bulletDuration seconds. PlayEffect starts the particle systems of each effect after its own
 * delay. Volumes are read from AudioManager.SEVolume at the moment each sound plays.
 */
using UnityEngine;
using System.Collections;

public class SpawnAnchor : MonoBehaviour
{
	public GameObject bulletPrefab;
    public float bulletDuration = 0.2f;        //弾の軌跡表示時間
	public float bulletDelay = 0f;
	public ParticleSystem explosionfect;

	/// <summary>
	/// Paired with delays by index; PlayEffect reads delays[i] for each effects[i], so delays must
	/// be at least as long.
	/// </summary>
	public GameObject[] effects = new GameObject[2];
	public float[] delays = new float[2];

    public AudioSource shotSound;
    public AudioSource hitSound;
    public AudioSource delaySound;

	// Use this for initialization
	void Start ()
	{
	
	}
	
    //弾の出現位置の取得
	public Vector3 getSpawnPosition()
	{
		return transform.position;
	}
    //弾の出現方向の取得
	public Vector3 getSpawnDirection()
	{
		return transform.forward;
	}
    //エフェクトの再生
	public void PlayEffect()
	{
		for(int i=0 ; i<effects.Length ; i++)
		{
			StartCoroutine(WaitAndPlay(effects[i], delays[i]));
		}
	}

    //射撃
    public void shoot( GameObject target, float elps = 0f )
    {
        // Proceeds if there is a bullet or a sound. With only a sound, the shot is heard and
        // nothing is spawned.
        if (bulletPrefab || shotSound)
        {
            // A nonzero elps overwrites bulletDuration permanently. For example, shoot(t, 0.5f)
            // followed by shoot(t) makes both flights last 0.5 seconds.
            if (elps != 0f)
            {
                bulletDuration = elps;
            }
            StartCoroutine(WaitAndShoot(target, bulletDuration, bulletDelay));
        }
    }

    public void shoot(Vector3 target, float elps = 0f)
    {
        if (bulletPrefab || shotSound)
        {
            if (elps != 0f)
            {
                bulletDuration = elps;
            }
            StartCoroutine(WaitAndShoot(target, bulletDuration, bulletDelay));
        }
    }

	//それぞれの射撃
    IEnumerator WaitAndShoot(GameObject target, float elps, float waitTime)
	{
        if (delaySound)
        {
            delaySound.volume = AudioManager.SEVolume;
            delaySound.Play();
        }

        // With no positive delay the coroutine reaches the shot before yielding, so it fires
        // inside the StartCoroutine call.
        if (waitTime > 0f)
        {
            yield return new WaitForSeconds(waitTime);
        }

        // The delay sound is stopped at the moment of the shot, so it covers only the wait.
        if (delaySound)
        {
            delaySound.Stop();
        }

        if (shotSound)
        {
            shotSound.volume = AudioManager.SEVolume;
            shotSound.Play();
        }

        // Checked after the wait because the target may have been destroyed meanwhile; Unity's
        // null comparison treats destroyed objects as null.
        if (target != null && bulletPrefab) {
            GameObject go = new GameObject();
            go.transform.position = getSpawnPosition();
            go.transform.forward = getSpawnDirection();
            Tracer t = go.AddComponent<Tracer>();
            if (explosionfect)
            {
                t.explosionPrefab = explosionfect.gameObject;
            }
            t.bulletPrefab = bulletPrefab;
            // Only this overload hands over hitSound; the point overload leaves it unset, so
            // Tracer plays no hit sound there.
            t.hitSound = hitSound;
            t.setTarget(target.transform, elps);
        }
        
	}

    IEnumerator WaitAndShoot(Vector3 target, float elps, float waitTime)
    {
        if (delaySound)
        {
            delaySound.volume = AudioManager.SEVolume;
            delaySound.Play();
        }

        if (waitTime > 0f)
		{
            yield return new WaitForSeconds(waitTime);
        }

        if (delaySound)
        {
            delaySound.Stop();
        }

        if (shotSound)
        {
            shotSound.volume = AudioManager.SEVolume;
            shotSound.Play();
        }

        if (bulletPrefab)
        {
            GameObject go = new GameObject();
            go.transform.position = getSpawnPosition();
            go.transform.forward = getSpawnDirection();
            Tracer t = go.AddComponent<Tracer>();
			if (explosionfect)
			{
				t.explosionPrefab = explosionfect.gameObject;
			}
            t.bulletPrefab = bulletPrefab;
            t.setTarget(target, elps);
        }
    }

	//エフェクトの生成と再生
    IEnumerator WaitAndPlay(GameObject go, float waitTime)
	{
        // Plays every ParticleSystem in the effect and its children once the delay ends.
        yield return new WaitForSeconds(waitTime);
		ParticleSystem[] pss = go.GetComponentsInChildren<ParticleSystem>();
		for (int i=0 ; i<pss.Length ; i++)
		{
			pss[i].Play();
		}
	}
}
