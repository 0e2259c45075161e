/*
 * Scrolls the tread texture sideways at a reversed third of the player's scrolldirection and
 * vertically by scrollSpeedY, both multiplied by real time since startup.
 */
using UnityEngine;

public class scrolltread : MonoBehaviour
{
    public float scrollSpeedX;
    public float scrollSpeedY;
    private MeshRenderer meshRenderer;
    public PlayerController playerController;
    void Start()
    {
        meshRenderer = GetComponent<MeshRenderer>();
    }

    void Update()
    {
        meshRenderer.material.mainTextureOffset = new Vector2(Time.realtimeSinceStartup * -playerController.scrolldirection / 3f, Time.realtimeSinceStartup * scrollSpeedY);
    }
}
