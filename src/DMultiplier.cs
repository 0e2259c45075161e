using UnityEngine;

// this is allows a gameobjeect to have a multiplier applied to their velocity
// this can be use to slow them down or speed them up
public class DMultiplier : MonoBehaviour
{ 
    /// <summary>
    /// Scales the velocity of the object it is on.
    /// </summary>
    public float dmultiplier;
    public float blunt;
    void Start()
    {
        
    }
}
