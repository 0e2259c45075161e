/*
 * Fires a projectile: after delay seconds it is pushed along its forward axis, and when shoottype
 * is 0 it is first aimed at target with random spread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class lightbullet : MonoBehaviour
{
    public float mindist = 50;
    public Transform target;
    public bool statechase;
    public Rigidbody rb;
    /// <summary>
    /// Lifetime in frames. Update counts it down and destroys the bullet once it passes below 0, so
    /// 30 gives 32 frames.
    /// </summary>
    public float wait = 30;
    public float speed = 25.0f;
    public float delay = 0.1f;
    public Vector3 randomSpread;
    public int shoottype;

    public GameObject exp;
    public float expForce;
    public float radius;

    public AudioSource sound;

    
    private void OnCollisionEnter(Collision col) 
    {
        // Only layer 3 contacts end the bullet. If an exp prefab is set, it spawns there and
        // nearby rigidbodies are pushed away first.
        if(col.gameObject.layer == 3)
        {
            if(exp)
            {
                exp = Instantiate(exp,transform.position,transform.rotation);
                knockback();
            }
            Destroy(gameObject);
        }
    }

    void Start()
    {
        StartCoroutine(Shoot());
    }
    IEnumerator Shoot()
    {
        if(shoottype == 0)
        {
            LookAt();
        }
        yield return new WaitForSeconds(delay);
        rb.AddForce(transform.forward * speed);
        sound.Play();
    }
    void Update()
    {
        if(wait >= 0)
        {
            wait--;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void knockback()
    {
        // Every collider in radius with a Rigidbody gets expForce, falling off with distance from
        // the bullet.
        foreach(Collider hit in Physics.OverlapSphere(transform.position, radius))
        {
            var rb = hit.GetComponent<Rigidbody>();

            if(rb != null)
            {
                rb.AddExplosionForce(expForce,transform.position,radius);
            }
        }
    }

    void LookAt()
    {
        transform.LookAt(target, Vector3.up);
        // Integer Random.Range returns -10 to 9, so each axis is offset by randomSpread times that
        // many degrees.
        transform.eulerAngles += new Vector3(randomSpread.x * Random.Range(-10,10),randomSpread.y * Random.Range(-10,10),randomSpread.z * Random.Range(-10,10));
    }
}
