/*
 * Serializable record of one weapon's objects, damage multiplier, weight, blunt value and
 * damage-type flags, editable in the Inspector.
 */
using UnityEngine;

[System.Serializable]
public class Weapon
{
    public string name;
    public bool active;
    public GameObject vis;
    public GameObject drop;
    public float dmultiplier;
    public float weight;
    public float blunt;
    public bool fire;
    public bool acid;
    public bool water;
    public bool spirit;
    public bool youth;
    public bool sharp;
}
