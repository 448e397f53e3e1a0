// Stand-in for Space for Unity's SU_CameraFollow: the camera keeps behind and above its target and looks at it.
using UnityEngine;

public class SU_CameraFollow : MonoBehaviour
{
    public Transform target;

    // 10 behind and 5 above the target, closing in at a damping of 3 a second.
    void LateUpdate()
    {
        if (target == null)
            return;
        Vector3 wanted = target.position - target.forward * 10f + Vector3.up * 5f;
        transform.position = Vector3.Lerp(transform.position, wanted, Mathf.Min(1f, 3f * Time.deltaTime));
        transform.LookAt(target);
    }
}
