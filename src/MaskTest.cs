using UnityEngine;

public class MaskTest : MonoBehaviour
{
    private float progress = 0;
    public float Speed = 1;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Progress climbs from 0 toward 1 at Speed per second, then wraps to 0.
        progress += Speed * Time.deltaTime;
        if(progress >= 1)
        {
            progress = 0;
        }
        gameObject.GetComponent<Renderer>().material.SetFloat("_Progress",progress);
    }

}
