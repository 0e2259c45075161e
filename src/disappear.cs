/*
 * Appear, run as a coroutine, shows the Image with a random texture set on both base and emission
 * maps, then hides it after one second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class disappear : MonoBehaviour
{
    public Texture[] list;
    public IEnumerator Appear() {
        Image img = GetComponent<Image>();
        img.enabled = true;
        int choice = Random.Range(0, list.Length);
        Texture texture = list[choice];
        img.material.SetTexture ("_BaseMap", texture);
        img.material.SetTexture ("_EmissionMap", texture);
        yield return new WaitForSeconds(1);
        img.enabled = false;
    }
}
