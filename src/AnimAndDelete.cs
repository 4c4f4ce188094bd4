/*
 * Plays any attached Animation once when the object starts, then deactivates the object after
 * LifeSeconds. Reset reactivates and repositions it so the same object can be reused.
 */
using UnityEngine;

public class AnimAndDelete : MonoBehaviour
{
    public float paseed = 0;
    public float LifeSeconds = 1f;

    // Start is called before the first frame update
    void Start()
    {
        if (GetComponent<Animation>() != null)
        {
            GetComponent<Animation>().Play();
            GetComponent<Animation>().wrapMode = WrapMode.Once;
        }
    }

    // Update is called once per frame
    void Update()
    {
        paseed += Time.deltaTime;
        // Strict comparison: with LifeSeconds 1, the object turns off on the first frame where the
        // summed deltaTime goes past 1. Once inactive, Update stops running, so the timer freezes
        // until Reset.
        if(paseed > LifeSeconds)
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Zeroes the timer and restarts the animation from its beginning, stopping any other clips.
    /// </summary>
    public void Reset(Vector3 p)
    {
        gameObject.SetActive(true);
        gameObject.transform.position = p;
        paseed = 0;
        if (GetComponent<Animation>() != null)
        {
            GetComponent<Animation>().Stop();
            GetComponent<Animation>().Play(PlayMode.StopAll);
        }
    }
}
