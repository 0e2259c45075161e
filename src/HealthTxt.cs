/*
 * Shows the player's health as text, refreshed every frame.
 */
using UnityEngine;
using TMPro;


public class HealthTxt : MonoBehaviour
{
    public TMP_Text health;
    public PlayerController player;
    
    void Update()
    {
        health.text = player.health.ToString();
    }
}
