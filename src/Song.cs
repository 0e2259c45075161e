using UnityEngine;
using System;
/// <summary>
/// Serializable so songs can be set up in the inspector.
/// </summary>
[Serializable]

public class Song
{
    public AudioSource song;
    public AudioSource fightsong;
    public float maxlocation;
    public bool active = false;
}
