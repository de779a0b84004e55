/*
 * Drives one projectile in one of three modes: Shot flies as a physics body, Beam is a laser
 * stretched to the nearest wall, Wave is a growing area. Beam and Wave attach to Parent and are
 * destroyed after Livetime. Hits are resolved only on the server and sent with RpcDamage; a player
 * whose Name equals Author gets knockback but no damage, and only after the MinTime grace.
 */
using Mirror;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Shoot : NetworkBehaviour
{
    public float minVel = 10;
    public int Damage = 17;
    public float Livetime = 2;
    public float LaserLength = 10;
    public float KnockbackMultiplier = 20;
    public float KnockbackMultiplier1 = 30;
    [HideInInspector]
    public string Author;
    Rigidbody2D rig;
    private bool firstFrame = true;
    [HideInInspector]
    public AttackMode Mode;
    public Transform Parent;
    public Renderer Light;
    private float MinTime;
    private float DamageDelay;
    private float KnockDelay;

    // Start is called before the first frame update
    void Start()
    {
        rig = GetComponent<Rigidbody2D>();
        // MinTime is 0.07 s after spawn; it gates self-knockback and low-speed removal and is the
        // start time for Wave falloff and growth.
        MinTime = Time.time + 0.07f;
        if(Mode == AttackMode.Beam || Mode == AttackMode.Wave)
        {
            transform.parent = Parent;
            StartCoroutine(DestThisInSek(Livetime));
            RpcApplyPosition(transform.position, transform.rotation);
        }
    }

    [ClientRpc]
    void RpcApplyPosition(Vector3 pos,Quaternion rot)
    {
        transform.position = pos;
        transform.rotation = rot;
    }
    IEnumerator DestThisInSek(float sec)
    {
        yield return new WaitForSeconds(sec);
        NetworkServer.Destroy(gameObject);
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (!isServer) { return; }
        // A Shot touching an object tagged Shot1 destroys both.
        if (Mode == AttackMode.Shot && collision.gameObject.CompareTag("Shot1")) {
            NetworkServer.Destroy(collision.gameObject);
            NetworkServer.Destroy(gameObject);
        }

        if (Mode == AttackMode.Shot && collision.gameObject.CompareTag("Player"))
        {
            PlayerData pd = collision.gameObject.GetComponent<PlayerData>();
            if (pd.Name != Author)
            {
                // Knockback is the reversed projectile velocity times the multiplier.
                pd.RpcDamage(Damage, -rig.velocity * KnockbackMultiplier, Author);
                NetworkServer.Destroy(gameObject);
            }
            else if(Time.time > MinTime)
            {
                // The author's own shot only pushes, with zero damage, and stays alive.
                pd.RpcDamage(0, -rig.velocity * KnockbackMultiplier1,Author);
            }
            
        }
        

        
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        if (!isServer) { return; }
        // DamageDelay and KnockDelay throttle continuous beam contact to one damage hit per 0.1 s
        // and one self-push per 0.05 s, shared by every player in the beam.
        if (Mode==AttackMode.Beam && collision.gameObject.CompareTag("Player") && DamageDelay < Time.time){
            PlayerData pd = collision.gameObject.GetComponent<PlayerData>();
            if (pd.Name != Author)
            {
                pd.RpcDamage(Damage, transform.up * KnockbackMultiplier,Author);
                DamageDelay = Time.time + 0.1f;
            }
        }
        if (Mode == AttackMode.Beam && collision.gameObject.CompareTag("Player") && KnockDelay < Time.time)
        {
            PlayerData pd = collision.gameObject.GetComponent<PlayerData>();
            if (pd.Name == Author && Time.time>MinTime)
            {
                pd.RpcDamage(0, -transform.up * KnockbackMultiplier1,Author);
                KnockDelay = Time.time + 0.05f;
            }
        }
        
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (!isServer) { return; }
        if (Mode == AttackMode.Wave && collision.gameObject.CompareTag("Player")){
            PlayerData pd = collision.gameObject.GetComponent<PlayerData>();
            if (pd.Name != Author)
            {
                // Damage falls linearly with age: with Damage 17 and Livetime 2, a hit 1 s after
                // MinTime deals (int)(17 * 0.5) = 8.
                pd.RpcDamage((int)(Damage * ((Livetime - (Time.time - MinTime)) / Livetime)),rig.velocity * KnockbackMultiplier,Author);
            }
        }
    }
    private void FixedUpdate()
    {

        if (!isServer) { return; }
        // Colour and parent are sent to clients once, on the first server physics step.
        if (firstFrame)
        {
            Color c = GetComponent<SpriteRenderer>().color;
            Light.material.color = c;
            RpcDoColor(c,Parent);
            firstFrame = false;
        }
        // A Shot whose |vx| + |vy| drops below minVel is removed once the grace time has passed.
        if(Mode==AttackMode.Shot && Time.time > MinTime && Mathf.Abs(rig.velocity.x)+ Mathf.Abs(rig.velocity.y) < minVel){
            NetworkServer.Destroy(gameObject);
        }
        if (Mode == AttackMode.Shot){
            float angle = Mathf.Atan2(rig.velocity.y, rig.velocity.x) * Mathf.Rad2Deg;
            rig.rotation = angle - 90;
        }
        if(Mode == AttackMode.Beam) {
            RaycastHit2D hit = Physics2D.Raycast(new Vector2(transform.position.x,transform.position.y), new Vector2(transform.up.x,transform.up.y), LaserLength,LayerMask.GetMask("Wall"));
            if(hit.collider != null)
            {
                // The y scale becomes the ray distance, so the beam ends at the first Wall-layer
                // hit, or at LaserLength when none is hit.
                transform.localScale = new Vector3(1,hit.distance,1);
            }
            else
            {
                transform.localScale = new Vector3(1, LaserLength, 1);
            }
        }
        if (Mode == AttackMode.Wave) {
            // Wave grows linearly from scale (1, 2); 1 s after MinTime it is (6, 4).
            transform.localScale = new Vector2((Time.time - MinTime) * 5 + 1, (Time.time - MinTime) * 2 + 2);
        }
    }

    [ClientRpc]
    public void RpcDoColor(Color c,Transform _Parent) {
        GetComponent<SpriteRenderer>().color = c;
        Light.material.color = c;
        transform.parent = _Parent;
    }
}
