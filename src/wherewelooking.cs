using UnityEngine;

public class wherewelooking : MonoBehaviour
{
    public Vector3 fly;

    void FixedUpdate()
    {
        // Inside FixedUpdate, Time.deltaTime returns the fixed timestep.
        fly = transform.forward * Time.deltaTime;
    }
}
