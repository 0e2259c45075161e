using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerController : Being
{
    public Dmanager d;
    public Renderer visplane;
    public Camera maincam;
    public GameObject cam;
    public Transform aim;
    public Transform[] arms;
    public PlayerInput pI;
    public Rigidbody rb;
    public ParticleSystem particle;
    public Material particlemat;
    public Transform[] party;
    public List<string> textqueue;

    public bool istalking;
    public bool isPause;
    public bool punch;
    public bool statechase;

    public Vector3 velocity;
    public Vector3 vel;

    public float slidetime;
    public float scrolldirection;
    public float dmultiplier;

    public int deaths;
}
