/*
 * Holds a boss's health, activation flag and death clip; DeathFmv plays that clip into the given
 * render texture at 0.3 speed.
 */
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;

public class Boss : MonoBehaviour
{
    public float health;
    public float maxHealth;

    public bool isactivated;

    public VideoClip bossdeath;

    public void DeathFmv(VideoPlayer vidplay, RenderTexture rtex)
    {
        vidplay.renderMode = VideoRenderMode.RenderTexture;
        vidplay.clip = bossdeath;
        vidplay.targetTexture = rtex;
        vidplay.playbackSpeed = 0.3f;
        vidplay.Play();
    }
}
