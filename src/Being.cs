/*
 * Holds a creature's shared state and computes which way gravity pulls it. BeingAwake must run
 * before getDownDirection, because it finds the Preloader and registers this transform, and
 * getDownDirection then uses p with no null check. BeingUpdate adds up airtime while the creature
 * is not grounded and sets it to zero on landing.
 */
using System.Collections.Generic;
using UnityEngine;

public class Being : MonoBehaviour
{
    public float health;
    public float gforce = 10000f;

    public float speed;

    public string id;

    public Vector3 lastVelocity;

    public Vector3 downdirection;
    public List<Vector3> origins;
    public List<float> multiplier;

    public PreLoader p;

    public List<Transform> ignore;

    public Vector3 fixedDir;

    public float range;

    public Transform alttransform;

    public int choice;

    public float airtime;

    public bool isGrounded;

    public void BeingAwake() {
        p = GameObject.Find("Preloader").GetComponent<PreLoader>();
       p.AddInterest(transform);
    }

    public void BeingUpdate() {
        if (!isGrounded) {
            airtime += Time.deltaTime;
        }
         else
         {
             airtime = 0;
         }
    }

    public Vector3 getDownDirection() {
    if (!p.allbeings.Contains(this)) {
        p.allbeings.Add(this);
    }
    Vector3 gravityDirection = fixedDir;

    if (origins.Count > 0) {
        for (int i = 0; i < origins.Count; i++) {
            if (i >= origins.Count || i < 0) {
                Debug.Log("No origin?");
                return Vector3.up;
            }
             if (i >= multiplier.Count || i < 0) {
                Debug.Log("No multiplier?");
                return Vector3.up;
            }

             // Each origin pushes away from itself, scaled by the length of position plus origin
             // over ten and by its multiplier; e.g. position (0,10,0), one origin at zero,
             // multiplier 1 gives (0,1,0).
             gravityDirection += (transform.position - origins[i]).normalized*(transform.position + origins[i]).magnitude/10*multiplier[i];
       }

       // fixedDir is divided by the origin count along with the sum, so more origins weaken it.
       gravityDirection /= origins.Count;

    }

   

    return gravityDirection.normalized;
}
}
