/*
 * Shows the remaining attack cooldown as a bar and the player's rounded coordinates, reading the
 * static PAtt once it is set, and offers Leave to stop hosting, serving and the client. Also
 * declares the Attack settings struct and the AttackMode enum.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
    public Transform ManaBar;
    public Text Cords;
    public static PlayerAttack PAtt;
    public float MaxAttackDelay = 4;
    // Update is called once per frame
    void Update()
    {
        if(PAtt){
        if(PAtt.NextAttack > Time.time)
        {
            // Bar length is the remaining cooldown over MaxAttackDelay, e.g. 2 s left of 4 gives
            // 0.5.
            ManaBar.localScale = new Vector2(-(Time.time - PAtt.NextAttack)/ MaxAttackDelay, 1);
        }
        else
        {
            ManaBar.localScale = new Vector2(0, 1);
        }
        if(Cords)
            Cords.text = Mathf.Round(PAtt.transform.position.x) + " / " + Mathf.Round(PAtt.transform.position.y);
        }
    }

    public void Leave()
    {
        // Each stop call is tried on its own so one that throws does not skip the rest.
        try { NetworkHandler.inst.StopHost(); } catch { }
        try { NetworkHandler.inst.StopServer(); } catch { }
        try { NetworkHandler.inst.StopClient(); } catch { }
    }
}

[System.Serializable]
public struct Attack
{
    public AttackMode attackMode;
    public float Knockback;
    public GameObject Bullet;
    public float BulletForce;
    public float Duration;
}

[System.Serializable]
public enum AttackMode
{
    Shot,
    Beam,
    Wave
}
