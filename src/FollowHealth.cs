using UnityEngine;

// this script manages the scale price mechanic
// The scale price mechanic makes the gameobject's scale equal to 
// its health divided by its maximum health, basically shrinking as the gameobject takes damage
public class FollowHealth : MonoBehaviour
{
    public Being being;

    public float maxhealth;

    private void Awake()
    {
        // The starting health becomes the full-size reference; zero health here would make every
        // ratio divide by zero.
        maxhealth = being.health;
    }
    void Update()
    {
        float healthfraction = being.health / maxhealth;

        // Only z shrinks, clamped to 0..1, and eases there at about ten times per second.
        transform.localScale = Vector3.Lerp(transform.localScale, new Vector3(1, 1, (Mathf.Clamp(healthfraction, 0f, 1f))), Time.deltaTime * 10);
    }
}
