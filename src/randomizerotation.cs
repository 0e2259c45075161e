using UnityEngine;

/// <summary>
/// Responsible for slightly modifying and randomly rotating the components attached to this.
/// </summary>
public class randomizerotation : MonoBehaviour
{
    /// <summary>
    /// x and y adjust pitch and roll; z is unused.
    /// </summary>
    public Vector3 offset; // slight adjustment
    private void Awake()
    {
        Vector3 originalrot = transform.localEulerAngles;
        // Adds the offsets to the original pitch and roll, and randomizes yaw from 0 to 359.
        transform.localRotation = Quaternion.Euler(originalrot.x + offset.x, Random.Range(0, 360), originalrot.z + offset.y);
    }
}
