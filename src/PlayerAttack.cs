/*
 * Handles the local player's three attacks. Input is read only by the owning client, which sends a
 * Command so the server creates and spawns the projectile. A shared cooldown uses AttackDelay plus
 * the chosen attack's Duration, and two of the attacks push the player backwards. The server tags
 * each projectile with the shooter's name, colour and AttackMode.
 */
using UnityEngine;
using Mirror;

public class PlayerAttack : NetworkBehaviour
{
    public Attack[] attacks = new Attack[3];

    public float AttackDelay = 5f;
    [HideInInspector]
    public float NextAttack;

    public Transform Spawnpoint;
    public Transform laserSpawnpoint;

    private Rigidbody2D rig;
    private PlayerData data;
    void Start()
    {
        rig = GetComponent<Rigidbody2D>();
        data = GetComponent<PlayerData>();

        if (!hasAuthority || !isLocalPlayer)
        {
            // Other players' copies ignore physics forces, because only the owner pushes its own
            // body.
            rig.isKinematic = true;
            return;
        }

        // Only the local player registers itself with the UI and becomes the camera target.
        UIManager.PAtt = this;
        Camera.main.GetComponent<SmoothCamera2D>().target = this.transform;
    }

    void Update()
    {
        if (!hasAuthority || !isLocalPlayer)
            return;


        // The cooldown is checked once per frame, so if several buttons are held, later checks
        // overwrite NextAttack. For example, with AttackDelay 5 and Duration 1 the next attack is
        // ready 6 seconds later.
        if(NextAttack <= Time.time)
        {
            if (Input.GetAxis("Fire1") != 0f)
            {
                CmdShootShot1(data.Name, data.color);
                // The knockback pushes against the facing direction. The beam attack has no
                // knockback.
                rig.AddForce(transform.up * -attacks[0].Knockback);
                NextAttack = Time.time + AttackDelay + attacks[0].Duration;
            }

            if (Input.GetAxis("Fire2") != 0f)
            {
                CmdShootShot2(data.Name, data.color, transform);
                NextAttack = Time.time + AttackDelay + attacks[1].Duration;
            }

            if (Input.GetAxis("Fire3") != 0f)
            {
                CmdShootShot3(data.Name, data.color);
                rig.AddForce(transform.up * -attacks[2].Knockback);
                NextAttack = Time.time + AttackDelay + attacks[2].Duration;
            }
        }
    }

    [Command]
    public void CmdShootShot1(string name, Color c)
    {
        GameObject projectile = Instantiate(attacks[0].Bullet, Spawnpoint.position, transform.rotation);
        projectile.GetComponent<Rigidbody2D>().AddForce(transform.up * attacks[0].BulletForce);
        // Author carries the shooter's name onto the projectile.
        projectile.GetComponent<Shoot>().Author = name;
        projectile.GetComponent<Shoot>().Mode = AttackMode.Shot;

        projectile.GetComponent<SpriteRenderer>().color = c;

        NetworkServer.Spawn(projectile);
    }

    [Command]
    public void CmdShootShot2(string name, Color c, Transform me)
    {
        // The beam is created as a child of laserSpawnpoint, so it moves along with the player.
        GameObject projectile = Instantiate(attacks[1].Bullet, laserSpawnpoint);
        projectile.GetComponent<SpriteRenderer>().color = c;
        projectile.GetComponent<Shoot>().Parent = me;
        projectile.GetComponent<Shoot>().Author = name;
        projectile.GetComponent<Shoot>().Mode = AttackMode.Beam;


        NetworkServer.Spawn(projectile);
    }

    [Command]
    public void CmdShootShot3(string name, Color c)
    {
        // This turns the player's up vector into a z rotation. An up of (0,1) gives 90−90=0°, and
        // (-1,0) gives 180−90=90°.
        float angle = (Mathf.Atan2(transform.up.y, transform.up.x) * Mathf.Rad2Deg) - 90f;

        GameObject projectile = Instantiate(attacks[2].Bullet, Spawnpoint.position, Quaternion.Euler(new Vector3(0, 0, angle)));
        projectile.GetComponent<Rigidbody2D>().AddForce(transform.up * attacks[2].BulletForce);
        projectile.GetComponent<Shoot>().Author = name;
        projectile.GetComponent<Shoot>().Mode = AttackMode.Wave;

        projectile.GetComponent<SpriteRenderer>().color = c;

        NetworkServer.Spawn(projectile);
    }
}
