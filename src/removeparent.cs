using UnityEngine;

/// <summary>
/// Detaches from its parent if the player is at most 50 units behind on x when the scene wakes.
/// </summary>
public class removeparent : MonoBehaviour
{
    public Transform player;
    // Start is called before the first frame update
    void Awake()
    {
        // Checked only once, in Awake.
        if (player.position.x >= (transform.position.x - 50))
        {
            transform.parent = null;
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
