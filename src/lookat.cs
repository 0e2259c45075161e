/*
 * Turns this object toward its target, plus 90 degrees of yaw, while its runner is alive, and
 * frees rigidbody rotation once it is not.
 */
using UnityEngine;


public class LookAt : MonoBehaviour
{
    public GameObject target;
    public bool alive;
    public Rigidbody rb;
    public RunnerControler runner;
    void Update()
    {
        alive = runner.alive;
        
        if(alive){
            transform.LookAt(target.transform, Vector3.up);
            transform.rotation *= Quaternion.Euler(0f, 90f, 0f);

            rb.freezeRotation =true;

        }
        else{
            rb.freezeRotation =false;
        }
    }
}
