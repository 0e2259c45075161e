using UnityEngine;
using UnityEngine.UIElements;
using ColorUtility = UnityEngine.ColorUtility;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

/// <summary>
/// Right arm of the runner
/// </summary>
public class Rarm : MonoBehaviour
{
    /// <summary>
    /// Spins the arm once the runner's right arm health reaches 1 or less.
    /// </summary>
    public Rigidbody rb;
    public RunnerControler run;
    public AudioSource hitsound;
    // Update is called once per frame
    void Update()
    {
        if (run.rarmhealth <= 1)
        {
            // Adds one degree on each axis per frame, so the spin speed depends on frame rate.
            transform.eulerAngles = transform.eulerAngles + Vector3.one;
        }
    }
}
