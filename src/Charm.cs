/*
 * Serializable data record for a charm: name, active flag, visuals, drop, stat values, projectile,
 * material offset and aura, with no behaviour.
 */
using UnityEngine;

[System.Serializable]
public class Charm
{
    public string name;

    public bool active;

    public GameObject vis;

    public GameObject drop;

    public float defense;
    public float weight;
    public GameObject projectile;
    public bool alwayson;
    public float waittimep;
    public float waittimea;
    public Material chargermat;
    public Vector4 offset;

    public GameObject aura;
}
