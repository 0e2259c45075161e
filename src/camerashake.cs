/*
 * Sways a transform gently about originalpos and originalrot each physics step, and offers a
 * one-off random shake. ShakeFunc starts the Shake coroutine, which jitters the local position
 * every frame for the given duration and then puts it back at originalpos.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class camerashake : MonoBehaviour
{
    public Vector3 originalpos;
    public float mag;
    public float speed;
    public float rmag;
    public float rspeed;
    public Vector3 originalrot;
    
    void FixedUpdate()
    {
        float ix = Mathf.Sin(Time.time * speed) * mag + originalpos.x;
        // y runs at half the speed of x, so the sway traces a figure; e.g. mag 0.1, speed 2 moves
        // x by up to 0.1 over a cycle of about 3.14 seconds.
        float iy = Mathf.Cos(Time.time * speed / 2) * mag + originalpos.y;
        float rx = Mathf.Sin(Time.time * rspeed) * rmag + originalrot.x;
        float ry = Mathf.Cos(Time.time * rspeed / 2) * rmag + originalrot.y;

        // The rotation sways about originalrot, in degrees, the same way.
        transform.localEulerAngles = new Vector3(rx,ry,originalrot.z);
        transform.localPosition = new Vector3(ix,iy,originalpos.z);
    }

    public void ShakeFunc(float duration, float magnitude)
    {
        StartCoroutine(Shake(duration, magnitude));
    }

    public IEnumerator Shake (float duration, float magnitude)
    {
        float elapsed = 0.0f;
        while (elapsed < duration)
        {
            // Each frame gets a new offset of up to magnitude on x and y.
            float x = Random.Range(-1f, 1f) * magnitude + originalpos.x;
            float y = Random.Range(-1f, 1f) * magnitude + originalpos.y;
            transform.localPosition = new Vector3(x,y, originalpos.z);
            elapsed += Time.deltaTime;
            yield return null;
        }
        transform.localPosition = originalpos;
    }
}
