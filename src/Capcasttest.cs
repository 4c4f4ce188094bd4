/*
 * Each frame, including in edit mode, fits a capsule to the attached collider's bounds and tests
 * it against the physics scene. It either sweeps the capsule with CapsuleCast or checks overlap
 * with CheckCapsule. The result is kept in ishit, which OnDrawGizmos uses to colour the drawn
 * capsule.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Capcasttest : MonoBehaviour
{
    public Vector3 height = new Vector3(0, 0, 4);
    public float radius = 1.0f;
    public float dist = 10.0f;
    private float offSet = 0.001f;
    public Vector3 dir = Vector3.up;
    private bool ishit;
    private Vector3 start;
    private Vector3 end;

    public enum Mode
    {
        CapsuleCast,

        CheckCapsule
    }

    public Mode mode;
    public Vector3 center = Vector3.zero;
    void Awake()
    {

    }

    private void Update()
    {
        var pos = transform.position;
        var c = transform.GetComponent<Collider>();
        // The bounds are placed around pos, so pos minus center is the box's minimum corner.
        var size = c.bounds.size;
        center = new Vector3(size.x / 2, size.y / 2, size.z / 2);
        // Example: size (4,1,6) makes y the smallest. Then radius 0.501, start =
        // pos+(-1.499,0,-2.499), end 2.998 further along x, and the sweep runs forward 4.998.
        if (size.y < size.x && size.y < size.z)
        {
            radius = size.y / 2 + offSet;
            start = pos + new Vector3(radius - center.x, 0, radius - center.z);
            end = start + new Vector3(size.x - 2 * radius, 0, 0);
            dir = Vector3.forward;
            dist = size.z - 2 * radius;
        }
        else if (size.x <= size.z)
        {
            radius = size.x / 2;
            start = pos + new Vector3(0, radius - center.y, radius - center.z);
            end = start + new Vector3(0, 0, size.z - 2 * radius);
            dir = Vector3.up;
            dist = size.y - 2 * radius + offSet;
        }
        else
        {
            radius = size.z / 2;
            start = pos + new Vector3(radius - center.x, radius - center.y, 0);
            end = start + new Vector3(size.x - 2 * radius, 0, 0);
            dir = Vector3.up;
            dist = size.y - 2 * radius + offSet;
        }
        if (mode == Mode.CapsuleCast)
        {
            // The call reports a hit only for colliders met along dir within dist.
            ishit = Physics.CapsuleCast(start, end, radius, dir, dist);
            Color color = Color.white;
            if (ishit)
            {
                color = Color.red;
                Debug.DrawLine(start, start + dir * dist, color);
                Debug.DrawLine(end, end + dir * dist, color);
            }
        }
        else
        {
            // This only tests overlap at the capsule's current place, so no sweep is drawn.
            ishit = Physics.CheckCapsule(start, end, radius);
        }
    }

    void OnDrawGizmos()
    {
        if (ishit)
        {
            Gizmos.color = Color.red;
        }
        else
        {
            Gizmos.color = Color.blue;
        }
        Gizmos.DrawSphere(start, radius);
        Gizmos.DrawSphere(end, radius);
        // The cube marks the capsule's midpoint.
        Gizmos.DrawCube((start + end) * 0.5f, new Vector3(radius, radius, radius));

        if (mode == Mode.CapsuleCast)
        {
            Gizmos.DrawWireSphere(start + dir * dist, radius);
            Gizmos.DrawWireSphere(end + dir * dist, radius);
        }
    }
}
