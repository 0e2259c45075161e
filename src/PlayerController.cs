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

    public float defense;
    public float poise;
    public AudioSource hitsound;
    public float groundDistance;
    public Transform groundCheck;
    bool pauseheld;

    void Awake()
    {
        p = GameObject.Find("Preloader").GetComponent<PreLoader>();
    }

    void Update()
    {
        isGrounded = Physics.CheckSphere(groundCheck.position, groundDistance, p.groundMask);
        BeingUpdate();

        // A press toggles the pause once; holding it does nothing more.
        bool pause = pI.actions["pause"].ReadValue<float>() > 0.5f;
        if (pause && !pauseheld)
        {
            isPause = !isPause;
        }
        pauseheld = pause;

        // Respawn restores health, so this runs once per death.
        if (health <= 0)
        {
            p.Respawn(System.Array.IndexOf(p.players, this));
        }

        if (isPause)
        {
            // A paused player eases to rest as with no move input.
            velocity = Vector3.SmoothDamp(velocity, Vector3.zero, ref vel, 0.1f);
            return;
        }

        // MouseLook pitches the camera and leaves the yaw for the body.
        transform.Rotate(0f, cam.GetComponent<MouseLook>().look.y, 0f);
        Vector2 move = pI.actions["move"].ReadValue<Vector2>();
        velocity = Vector3.SmoothDamp(velocity, (transform.forward * move.y + transform.right * move.x) * speed, ref vel, 0.1f);
        scrolldirection = move.y;

        if (pI.actions["slide"].ReadValue<float>() > 0.5f)
        {
            slidetime += Time.deltaTime;
            d.SetCombo("slide");
        }
        else
        {
            slidetime = 0;
        }
    }

    void FixedUpdate()
    {
        downdirection = getDownDirection();
        if (!isGrounded)
        {
            rb.AddForce(gforce * Time.deltaTime * -downdirection);
        }
        // The body moves by velocity, so knockback written into it moves the player too.
        transform.position += velocity * Time.deltaTime;
    }

    void OnCollisionEnter(Collision col)
    {
        health -= p.TakeDamage(col.gameObject, rb, defense, poise, "hit player", hitsound);
    }
}
