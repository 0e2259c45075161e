/*
 * Keeps this object just above the player, pushed ahead by an estimated velocity. A coroutine
 * started in Start saves the player position into previous and snaps this object to the player;
 * Update multiplies the gap since that saved position by 12 and uses it as the velocity.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class aiminfront : MonoBehaviour {

    public Vector3 vel;

    public Transform player;

    public Rigidbody rb;

    public float velx;

    public float vely;

    public float velz;

    public float ye = 10f;

    public Vector3 previous;


     void Start() {
         
         StartCoroutine(TrackPrevious());
     }

     void Update() {

         // vel is built before velx, vely and velz are refreshed, so it uses last frame's values;
         // e.g. a 0.5 x gap gives velx 6, which places this object 6 units ahead on x.
         vel = new Vector3(velx,vely,velz);

         velx = (player.position.x - previous.x)*12;

         vely = (player.position.y - previous.y)*12;

         velz = (player.position.z - previous.z)*12;

         if (vel.x != 0 || vel.y != 0 || vel.z != 0) {

         transform.position = new Vector3(player.position.x + vel.x, player.position.y + vel.y + 0.7f, player.position.z + vel.z);

         }

         if (vel.x == 0 && vel.y == 0 && vel.z == 0) {

          transform.position = new Vector3(player.position.x, player.position.y + 0.7f, player.position.z);
         }
     }

     IEnumerator TrackPrevious()
    {
      // The loop runs while ye stays 10, and it saves a position about every three frames.
      while (ye == 10) { 
        SavePrevious();
    transform.position = new Vector3(player.position.x, player.position.y + 0.7f, player.position.z);
    yield return new WaitForSeconds(3*Time.deltaTime);
    }
    }

    void SavePrevious() {
        previous.x = player.position.x;
        previous.y = player.position.y;
        previous.z = player.position.z;
    }
}
