/*
 * Moves its own GameObject from its spawn point toward a followed Transform or a fixed point,
 * keeping forward aimed at the goal. Once within 100 units it spawns an explosion at the hit
 * point, plays the hit sound and destroys itself. Start instantiates the bullet visual as a child
 * so it travels with the tracer. Rotation is a separate coroutine that slerps toward a direction,
 * either in a given time or at a given angular speed.
 */
using UnityEngine;
using System.Collections;

public class Tracer : MonoBehaviour {
    public GameObject bulletPrefab;
	public GameObject explosionPrefab;
    public GameObject explosion;
    public AudioSource hitSound;
    private Transform target;

    public enum MoveType {
        Time,
        Speed
    }


    Vector3 randomPosition;
    // Use this for initialization
    void Start () {
        GameObject bullet = Instantiate(bulletPrefab) as GameObject;
        //tracerの子に入れる
        Transform tr = bullet.transform;
        // The bullet is parented and reset to the local origin, identity rotation and unit scale,
        // so it sits exactly on the tracer.
        tr.parent = this.gameObject.transform;
        tr.localPosition = Vector3.zero;
        tr.localRotation = Quaternion.identity;
        tr.localScale = Vector3.one;

        //Particlesの再生
        ParticleSystem[] pss = bullet.GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < pss.Length; i++)
        {
            pss[i].Play();
        }
    }
    //移動対象の設定
    public void setTarget(Transform t, float elps)
    {
        // A null t throws on target.position; the exception is logged and no movement coroutine
        // starts.
        try
        {
            target = t;
            StartCoroutine(Translation(this.transform, this.transform.position, target.position, elps, MoveType.Time));
        } catch(System.Exception e)
        {
            Debug.Log("setPosition " + e.Message);
        }
    }

    public void setTarget(Vector3 t, float elps)
    {
        try
        {
            StartCoroutine(Translation(this.transform, this.transform.position, t, elps, MoveType.Time));
        }
        catch (System.Exception e)
        {
            Debug.Log("setPosition " + e.Message);
        }
    }

    // Update is called once per frame
    void Update () {
       
    }

    //移動
    //game Objectの移動用Corutine関数
    // 移動目標位置固定
    public IEnumerator Translation(Transform thisTransform, Vector3 startPos, Vector3 endPos, float value, MoveType moveType)
    {
        // In Time mode t reaches 1 after value seconds; for example, 0.2 gives a rate of 5. Speed
        // mode divides value by the distance, so 200 units at 1000 units per second also takes 0.2
        // seconds.
        float rate = (moveType == MoveType.Time) ? 1.0f / value : 1.0f / Vector3.Distance(startPos, endPos) * value;
        float t = 0.0f;

        bool loop_flag = true;
        while (t < 1.0f && loop_flag)
        {
            t += Time.deltaTime * rate;
            // With a live target the lerp heads for its current position. endPos keeps the last
            // known position, so if the target dies mid-flight the tracer continues there.
            if (target) {
                thisTransform.position = Vector3.Lerp(startPos, target.position, t);
                endPos = target.position;
            }
            else {
                thisTransform.position = Vector3.Lerp(startPos, endPos, t);
            }

            Vector3 dir = endPos - thisTransform.position;
            if (target) {
                dir = target.transform.position - thisTransform.position;
            }
            thisTransform.forward = dir;
            // The hit fires within 100 units of the goal, not when t reaches 1. Lerp clamps t, so
            // the step that passes 1 lands on the goal and this branch always runs before the loop
            // ends.
            if (dir.magnitude < 100f)
            {
                Vector3 hitPos = endPos;
                if (target)
                {
                    hitPos = target.transform.position;
                    // Looks for the target's own collider within 200 units and uses the last
                    // matching hit point instead of its center.
                    RaycastHit[] hits = Physics.RaycastAll(thisTransform.position, dir, 200f);
                    foreach (RaycastHit hit in hits)
                    {
                        if (hit.collider.gameObject == target.gameObject)
                        {
                            hitPos = hit.point;
                        }
                    }
                }
				if (explosionPrefab)
				{
					explosion = Instantiate(explosionPrefab, hitPos, Quaternion.identity) as GameObject;
					explosion.transform.localScale = Vector3.one;

					ParticleSystem[] pss = explosion.GetComponentsInChildren<ParticleSystem>();
					for (int i=0 ; i<pss.Length ; i++)
					{
						pss[i].Play();
					}
				}
                if (hitSound)
                {
                    hitSound.volume = AudioManager.SEVolume;
                    hitSound.Play();
                }
                // The explosion outlives the tracer by up to 3 seconds; the tracer itself is
                // removed right after the loop.
                Destroy(explosion, 3.0f);
                loop_flag = false;
                break;
            }
            yield return 0;
        }
        // Immediately destroys the tracer together with its child bullet.
        DestroyImmediate(this.gameObject);
    }

    // コルーチンの実行用
    // 移動目標位置固定
    public IEnumerator Translation(Transform thisTransform, Vector3 endPos, float value, MoveType moveType)
    {
        // Starts the move from the transform's current position.
        yield return Translation(thisTransform, thisTransform.position, endPos, value, moveType);
    }

    // game Objectの回転用Corutine関数
    // 回転目標角度固定
    public IEnumerator Rotation(Transform thisTransform, Vector3 direction, float value, MoveType moveType)
    {

        // Speed mode measures the turn from this component's own forward. For example, 90 degrees
        // per second over a 45-degree turn gives a rate of 2, which completes in 0.5 seconds.
        Vector3 old_forward = this.transform.forward;
        Quaternion startRotation = thisTransform.rotation;
        Quaternion endRotation = Quaternion.LookRotation(direction);
        float rate = 0.0f;
        // 1秒で移動する割合
        if (moveType == MoveType.Time) //時間
        {
            rate = 1.0f / value;
        }
        else //速度
        {
            // 回転する角度
            float angle = Vector3.Angle(old_forward, direction);

            // (1.0f / angle) * speed
            rate = value / angle;
        }
        float t = 0.0f;
        while (t < 1.0f)
        {
            t += Time.deltaTime * rate;
            // Slerp clamps t, so the final step lands exactly on endRotation.
            Quaternion r = Quaternion.Slerp(startRotation, endRotation, t);
            thisTransform.rotation = r;

            yield return 0;
        }
    }
}
