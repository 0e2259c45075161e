using UnityEngine;

using System.Collections;

/// <summary>
/// Follow-the-leader link: copies the marker of the one ahead, which trails it by up to 0.2
/// seconds.
/// </summary>
public class MarkerFollower : MonoBehaviour
{
    private bool chase = true;
    public Vector3 markpos;
    public Quaternion markrot;
    public Vector3 offset;
    public MarkerFollower markahead;
    // Start is called before the first frame update
    void Awake()
    {

        StartCoroutine(MarkCreator());
    }

    // Update is called once per frame
    void Update()
    {

        if (markahead != null)
            {transform.position = markahead.markpos;
            transform.rotation = markahead.markrot;
            // Turns the copied rotation so this model lines up with the leader's.
            transform.Rotate(180, -90,0);}


    }
    private IEnumerator MarkCreator()
    {
        // chase is never set false here, so the marker refresh runs for the object's lifetime.
        while(chase){//breadcrump, short term memory cache.
            markpos = transform.position;
            markrot = transform.rotation;
        yield return new WaitForSeconds(.2f); //(seconds)
        }
    }
}
