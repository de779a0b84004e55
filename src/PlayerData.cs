/*
 * Holds a player's name, colour and health, applies damage and respawns, and keeps these values in
 * step across the network. Every physics step draws colour, name and health bar; the owning client
 * then sends its values through CmdUpdateColorUI, which the server relays to other clients with
 * RpcUpdateColorUI. Damage arrives as RpcDamage and is applied only on the owning client.
 */
using System;
using UnityEngine;
using Mirror;
using UnityEngine.UI;

public class PlayerData : NetworkBehaviour
{
    [Header("Data")]
    public string Name;
    public Color color;

    [Header("UI")]
    public Text nameTagText;
    public float nameTagOffset;
    public RectTransform healthBarTransform;
    public RawImage healthBarImg;
    public float healthBarOffset;
    public Renderer Spriterenderer;
    public Renderer SurroundLight;

    private ScoreboardUpdater Sc;

    public int MaxHP = 100;
    public int HP;

    private Rigidbody2D rig;
    // Start is called before the first frame update
    void Start()
    {
        color =
        UnityEngine.Random.ColorHSV(0f, 1f, 0.7f, 1f, 0.8f, 1f);
        HP = MaxHP;
        // Only the owning local player sets a name and caches the Rigidbody2D and scoreboard,
        // since only it runs Damage and Respawn.
        if (!hasAuthority || !isLocalPlayer) { return; }
        if (!string.IsNullOrEmpty(PlayerNameInput.DisplayName))
        {
            Name = PlayerNameInput.DisplayName;
        }
        else
        {
            Name = "DEBUG";
        }

        rig = GetComponent<Rigidbody2D>();
        Sc = GetComponent<ScoreboardUpdater>();
    }

    [Command]
    public void DestBullet(GameObject dest)
    {
        if (dest == null || dest.GetComponent<Shoot>() == null) { return; }
        NetworkServer.Destroy(dest);
    }
    public void Damage(int dmg, Vector2 Knockback, string Attacker)
    {
        // Negative dmg heals; HP of 0 or less respawns, above MaxHP is clamped, and knockback
        // applies only otherwise, e.g. 100 HP hit for 17 leaves 83 and pushes.
        HP -= dmg;
        if (HP <= 0)
        {
            Respawn(Attacker);
        }
        else if (HP > MaxHP)
        {
            HP = MaxHP;
        }else {
            rig.AddForce(Knockback);
        }
    }

    [ClientRpc]
    public void RpcDamage(int dmg,Vector2 Knockback,string Attacker)
    {
        if (!hasAuthority || !isLocalPlayer) { return; }

        Damage(dmg,Knockback,Attacker);
    }

    void Respawn(string Attacker)
    {
        Sc.CmdAddScore(Attacker);
        try
        {
            transform.position = NetworkHandler.inst.Spawnpoints[UnityEngine.Random.Range(0, NetworkHandler.inst.Spawnpoints.Length)].transform.position;
        }
        catch
        {
            NetworkHandler.inst.LoadSpawnPoints();
            transform.position = NetworkHandler.inst.Spawnpoints[UnityEngine.Random.Range(0, NetworkHandler.inst.Spawnpoints.Length)].transform.position;
        }
        HP = MaxHP;
    }

    public void FixedUpdate()
    {
        Spriterenderer.material.color = color;
        SurroundLight.material.color = color;
        nameTagText.color = color;
        nameTagText.text = Name;
        healthBarImg.color = color;
        // Bar width is the HP fraction, e.g. 83 of 100 gives 0.83; the float cast keeps integer
        // division from giving 0.
        healthBarTransform.localScale = new Vector2((float)HP / MaxHP, 1);

        if (!hasAuthority || !isLocalPlayer) { return; }

        CmdUpdateColorUI(color,HP,Name);
    }

    [Command]
    public void CmdUpdateColorUI(Color c, int HPpercent,string n)
    {
        HP = HPpercent;
        color = c;
        Name = n;

        RpcUpdateColorUI(c,HPpercent,n);
    }

    [ClientRpc]
    public void RpcUpdateColorUI(Color c, int HPpercent, string n)
    {
        // The owner skips the relayed copy so its locally changed values are not overwritten.
        if (hasAuthority && isLocalPlayer) { return; }
        HP = HPpercent;
        color = c;
        Name = n;
    }
}
