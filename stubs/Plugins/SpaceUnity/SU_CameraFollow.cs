// Stand-in for Space for Unity's SU_CameraFollow: the camera keeps behind and above its target and looks at it.
using UnityEngine;

public class SU_CameraFollow : MonoBehaviour
{
    public Transform target;
    public float distance = 10f;
    public float height = 5f;
    // How fast the camera closes in on its place; 0 or less snaps.
    public float damping = 3f;

    void LateUpdate()
    {
        if (target == null)
            return;
        Vector3 wanted = target.position - target.forward * distance + Vector3.up * height;
        transform.position = damping > 0f ? Vector3.Lerp(transform.position, wanted, Mathf.Min(1f, damping * Time.deltaTime)) : wanted;
        transform.LookAt(target);
    }
}
