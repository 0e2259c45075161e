/*
 * Spawns a lightbullet aimed at the runner's target and keeps this object turned toward that
 * target each frame; the bullet prefab comes from the Preloader scene object.
 */
using UnityEngine;

public class Thrower : MonoBehaviour
{
    public lightbullet lightbullet;
    public lightbullet curbullet;
    public RunnerControler run;
    PreLoader p;
    void Awake()
    {
        // Awake runs before Throw can be called, so the prefab is set by the time a throw happens.
        p = GameObject.Find("Preloader").GetComponent<PreLoader>();
        lightbullet = p.lightbullet;
    }
    public void Throw()
    {
        // Nothing spawns while the runner has no target or is dead.
        if (run.target && run.alive)
        {
            lightbullet bullet = Instantiate(lightbullet, transform.position, transform.rotation);
            bullet.target = run.target;
            // Only the most recent bullet is kept here.
            curbullet = bullet;
        }
    }
    void Update()
    {
        transform.LookAt(run.target, Vector3.up);
    }

}
