using UnityEngine;

/// <summary>
/// An arm at 1 health or less keeps spinning one degree per axis each frame.
/// </summary>
public class Larm : MonoBehaviour
{
    public Rigidbody rb;

    public RunnerControler run;

    public AudioSource hitsound;
    
    // Update is called once per frame
    void Update()
    {
        if(run.larmhealth <= 1)
        {
            transform.eulerAngles += Vector3.one;
        }
    }
}
