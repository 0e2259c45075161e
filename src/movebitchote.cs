using UnityEngine;


public class movebitchote : MonoBehaviour
{
    public float scrolldirection = 1f;

    /// <summary>
    /// Unity calls OnTriggerStay or OnCollisionStay, not this name, so this only runs if invoked
    /// directly.
    /// </summary>
    private void OnColliderStay(Collider col){
    
        if(col.gameObject.tag == "movebitch"){
            transform.Translate(new Vector3(0, -scrolldirection, 0) * Time.deltaTime);

            Debug.Log("hello");
        }

    }
}
