/*
 * Serializable record holding a name, two flags, a visual and two counters.
 */
using UnityEngine;

[System.Serializable]
public class Condition
{
    public string name;

    public bool active;

    public bool met;

    public GameObject vis;

    public float count;

    public float amount;
    
}
