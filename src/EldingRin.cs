/*
 * Copies the starttravel flag into the "starttravel" parameter of both animators every frame, so
 * setting the flag elsewhere switches the travel animation on both.
 */
using UnityEngine;
using TMPro;

// this is the class that handles the player's bird
public class EldingRin : MonoBehaviour
{
    public Transform player;
    public float lerpspeed = 15;
    public PlayerController controller;

    public Vector3 endypos = Vector3.zero;
    public float uselimit = 1.0f;

    public bool starttravel;
    public float lerprate;
    public Animator anim1;
    public Animator anim2;
    

    void Update()
    {

        anim1.SetBool("starttravel", starttravel);
        anim2.SetBool("starttravel", starttravel);
        
    }
}
