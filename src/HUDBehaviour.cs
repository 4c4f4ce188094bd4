/*
 * Each frame keeps HUD anchor points a fixed height above a target, copies a look target's
 * rotation, and removes its own object once the target is gone.
 */
using UnityEngine;

public class HUDBehaviour : MonoBehaviour
{
    public Transform target;
    
    public Transform lookTarget;
    public Transform fixedPoint;
    public Transform rotatePoint;
    public float height;

	void Update () 
	{
        if (target != null)
        {   
            if (fixedPoint != null)
            {
                fixedPoint.position = target.position + new Vector3(0, height, 0);
            }
            if (rotatePoint != null)
            {
                rotatePoint.position = target.position + new Vector3(0, height, 0);
            }
        }
        else
        {
            // Destroy takes effect at frame end, so the rotation step below still runs this frame.
            Destroy(this.transform.gameObject);
        }

        if (lookTarget != null && rotatePoint != null)
        {
            rotatePoint.rotation = lookTarget.rotation;
        }
    }
}
