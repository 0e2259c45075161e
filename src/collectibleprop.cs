/*
 * Removes itself when it touches an object tagged player.
 */
using UnityEngine;

public class collectibleprop : MonoBehaviour
{
    public float value;
    void OnCollisionEnter(Collision col)
    {
        if (col.gameObject.tag == "player") {
            Destroy(this.gameObject);
        }
    }
}
