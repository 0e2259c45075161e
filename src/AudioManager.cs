using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using System;

public class AudioManager : MonoBehaviour
{
  public Sound[] sounds;
  
  void Awake()
  {
   foreach (Sound s in sounds) 
   {
     // Each Sound gets its own AudioSource on this object, so sounds can overlap.
     s.source = gameObject.AddComponent<AudioSource>();
     s.source.clip = s.clip;
     s.source.volume = s.volume;
   }
  }
  public void Play(string name)
  {
    // Array.Find yields null when no name matches, and then nothing plays.
    Sound s = Array.Find(sounds, sound => sound.name == name);//Finds sound with string name
    if (s == null) return;
    if (s.randomizepitch == false) { 
    s.source.pitch = s.pitch;//Sets pitch
    }
    // Pitch is drawn from Range(min, max) on every play, so repeated sounds vary.
    if (s.randomizepitch == true) { 
    s.source.pitch = UnityEngine.Random.Range(s.min,s.max);//Randomize pitch
    }
    s.source.Play();//Plays sound
  }
}
