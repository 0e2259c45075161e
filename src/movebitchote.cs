using UnityEngine;


public class movebitchote : MonoBehaviour
{
    public float scrolldirection = 1f;

    /// <summary>
    /// Moves along while it stays in a "movebitch" trigger.
    /// </summary>
    private void OnTriggerStay(Collider col){
    
        if(col.gameObject.tag == "movebitch"){
            transform.Translate(new Vector3(0, -scrolldirection, 0) * Time.deltaTime);

            Debug.Log("hello");
        }

    }
}
