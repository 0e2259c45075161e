/*
 * Scrolls the main texture of this renderer's third material by real time since startup times the
 * per-axis speeds, so the renderer needs at least three materials.
 */
using UnityEngine;

public class scrolltex : MonoBehaviour
{
    public float scrollSpeedX;
    public float scrollSpeedY;
    private MeshRenderer meshRenderer;

    void Start()
    {
        meshRenderer = GetComponent<MeshRenderer>();
    }

    void Update()
    {
        meshRenderer.materials[2].mainTextureOffset = new Vector2(Time.realtimeSinceStartup * scrollSpeedX, Time.realtimeSinceStartup * scrollSpeedY);
    }
}
