/*
 * Applies clamped pitch to this transform from look input and exposes yaw as a vector for the
 * player; pausing unlocks the cursor and stops look updates.
 */
using UnityEngine;

using UnityEngine.InputSystem;


public class MouseLook : MonoBehaviour
{
    float xRotation = 0f;
    public float mouseSensitivity = 500f;
    public PlayerInput input;
    public PlayerController player;
    public Vector3 look;
    public float yaxis;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

        Cursor.lockState = player.isPause ? CursorLockMode.None : CursorLockMode.Locked;
        // The sensitivity axis changes sensitivity by 100 per second of input, except while paused
        // with sensitivity below 0.1.
        mouseSensitivity += (player.isPause && mouseSensitivity < .1f) ? 0 : input.actions["sensitivity"].ReadValue<float>() * 100f * Time.deltaTime;
        if (player.isPause)
        {
            return;
        }
        float mouseX = input.actions["look"].ReadValue<Vector2>().x * mouseSensitivity / 100f;
        float mouseY = input.actions["look"].ReadValue<Vector2>().y * mouseSensitivity / 100f;

        xRotation -= mouseY;
        xRotation = Mathf.Clamp(xRotation, -90f, 90f);

        transform.localRotation = Quaternion.Euler(xRotation, 0f, 0f);
        look =  player.isPause ? Vector3.zero :Vector3.up * mouseX;

    }
}
