/*
 * Fires a bullet from this position every 0.1 seconds while the gun's attack flag stays true. Each
 * bullet is aimed at the gun's target, using the rotation p.LookAt gives from the arm. The bullet
 * prefab comes from the preloader in Awake, and useLightBullet switches to the lightbullet prefab.
 * Firerate must be started as a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// handles the firerate of all the enemies
public class firerate : MonoBehaviour
{
    public lighterbullet bullet;
    public lightbullet bulem;
    public GunController gun;
    PreLoader p;
    public lighterbullet curbullet;
    public bool useLightBullet;

    private void Awake()
    {
        p = GameObject.Find("Preloader").GetComponent<PreLoader>();
        bullet = p.lighterbullet;
    }

    public IEnumerator Firerate()
    {

        
        while (gun.attack)
        {
            yield return new WaitForSeconds(0.1f);
            Debug.Log("shooting");
            
            if(gun.target != null)
            {
                // While there is no target or the rigidbody's rotation is not frozen, shots are
                // skipped but the loop keeps waiting.
                if(gun.rb.freezeRotation == true)
                {
                    Quaternion lookRotation = Quaternion.Euler(p.LookAt(gun.target.position, gun.arm.position, Vector3.zero));
                    if(useLightBullet == false)
                    {
                        lighterbullet bul = Instantiate(bullet, transform.position, lookRotation);
                        bul.target = gun.target;
                        curbullet = bul;
                    }
                    else
                    {
                        lightbullet bul = Instantiate(bulem, transform.position, lookRotation);
                        bul.target = gun.target;
                    }
                    
                }
            }
            
            
        }



    }

}
