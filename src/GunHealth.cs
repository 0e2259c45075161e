/*
 * Scales this bar's z to GunController health over 100 (50 gives 0.5), or 0 below zero.
 */
using UnityEngine;

public class GunHealth : MonoBehaviour
{
    public GunController defaultc;
    void Update()
    {
        if(defaultc.health >= 0)
        {
            transform.localScale = new Vector3(1,1,defaultc.health/100);
        }
        else
            transform.localScale = new Vector3(1,1,0);
    }
}
