using System;
using Unity.VisualScripting;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Music track settings. minlocation and maxlocation bound where it plays, and fightsong is a
/// combat alternative.
/// </summary>
public partial class Song
{
    public string name;
    public bool active;
    public float minlocation;
    public float maxlocation;
    public int order;
    public AudioSource song;
    public AudioSource fightsong;
    [Range(0f, 1)]
    public float volume;
    [Range(0.1f, 3)]
    public float pitch;
    // The order is important to "end" the playlist. 
}

/// <summary>
/// One-shot sound settings. min and max bound the random pitch when randomizepitch is set.
/// </summary>
[System.Serializable]
// Know that these are only used for non - looping sounds
public class Sound
{
    public string name;
    public AudioClip clip;
    [Range(0f, 1)]
    public float volume;
    [Range(0.1f, 3)]
    public float pitch;
    public bool randomizepitch;
        [Range(0.1f, 3)]
        public float min;
        [Range(0.1f, 3)]
        public float max;
    [HideInInspector]
    public AudioSource source;

    // When Sound Manager awakens, it will add a component of an audiosource with "sound"s parameters.
}
