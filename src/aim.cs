using UnityEngine;

public class aim : MonoBehaviour {

    public Transform target;

    void Start() {
        
    }

    void LookAt() {

      if (target) {
   // Will always look at and follow the position of the target
       transform.LookAt(target, Vector3.up);
       // The extra rotation turns the model so its own forward axis, not Unity's +Z, faces the
       // target.
       transform.Rotate(0, -90, -90);
      }
    }

    void Update() {

      LookAt();
    }
}
