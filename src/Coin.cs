/*
 * A coin launched with a random impulse on enable. After half a second, and while the game is in
 * progress, it is pulled toward the helicopter each physics step. Touching a Player-tagged object
 * adds its loot to the user's coins, refreshes the HUD and hides the coin.
 */
using System;
using UnityEngine;

public class Coin : MonoBehaviour
{
    public int loot = 1;

    Transform tr;
    Rigidbody rb;

    Rigidbody helibody;
    Transform heliTransform;

    public float suckRadius;
    private float radius;

    private float timer = 0.5f;

    // Use this for initialization
    void Start() { }

    void OnEnable()
    {
        timer = 0.5f;

        rb = GetComponent<Rigidbody>();

        // Multiplying by mass / fixedDeltaTime makes this one-step force act as an instant
        // velocity change equal to the random vector, for example 10 units/s upward.
        rb.AddForce(new Vector3(UnityEngine.Random.Range(-10f, 10f), 10f, UnityEngine.Random.Range(-10f, 10f)) * (rb.mass / Time.fixedDeltaTime));
        tr = transform;
        helibody = CGame.gameManager.helicopter.GetComponent<Rigidbody>();
        heliTransform = helibody.GetComponent<Transform>();
        suckRadius = 10000;
        radius = suckRadius * suckRadius;
    }

    void FixedUpdate()
    {
        if (!helibody)
        {
            helibody = CGame.gameManager.helicopter.GetComponent<Rigidbody>();
            heliTransform = helibody.GetComponent<Transform>();
        }


        Vector3 difference = heliTransform.position - tr.position;
        float sqrDist = difference.sqrMagnitude;

        if (timer < 0 && CGame.gameManager.State == GameManager.eState.inprogress)
        {
            Vector3 vdif = rb.velocity - helibody.velocity;
            // Within one physics step, sets the coin's velocity relative to the helicopter to 25
            // units/s along the direction toward it.
            rb.AddForce(((difference.normalized * 25) - vdif) * rb.mass / Time.fixedDeltaTime);
        }

        timer -= Time.fixedDeltaTime;
    }

    void OnCollisionEnter(Collision other)
    {
        if (other.gameObject.tag == "Player")
        {
            User.coins += loot;
            CGame.gameManager.hud.UpdateCoins();


            gameObject.SetActive(false);
            rb.Sleep();

        }
    }
}
