/*
 * Gives the local player an F3 console that runs typed commands and writes replies to an on-screen
 * log. Start keeps the component only on the local player and caches its attack, movement and data
 * components. OnCommandSend acts on the first space-separated word and hands the reply to
 * LogAppend.
 */
using UnityEngine;
using Mirror;
using UnityEngine.UI;

public class DebugConsole : MonoBehaviour
{
    public GameObject debugConsole;
    public Text debugConsoleLog;
    PlayerAttack patt;
    PlayerMovement m;
    PlayerData dat;

    void Start()
    {
        if (!GetComponent<PlayerData>().isLocalPlayer) {
            Destroy(this);
        }
        patt = GetComponent<PlayerAttack>();
        m = GetComponent<PlayerMovement>();
        dat = GetComponent<PlayerData>();
    }

    // Update is called once per frame
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.F3)){
            // Reading activeInHierarchy before SetActive flips it means attack and movement are
            // off exactly while the console is open: opening sets them false, closing sets them
            // true.
            patt.enabled = debugConsole.activeInHierarchy;
            m.enabled = debugConsole.activeInHierarchy;
            debugConsole.SetActive(!debugConsole.activeInHierarchy);
        }
    }

    public void OnCommandSend(string Command)
    {
        try
        {
            Command = Command.Replace("\n", "");
            var Cmd = Command.Split(' ');
            string Reply = Cmd[0] + " ->   ";
            switch (Cmd[0])
            {
                case "tp":
                    try
                    {
                        // Coordinates must be integers, e.g. "tp 3 -2" moves to (3, -2, 0); a
                        // missing or non-integer argument throws into the catch, whose message
                        // replaces the whole reply.
                        transform.position = new Vector3(int.Parse(Cmd[1]), int.Parse(Cmd[2]), 0);
                        Reply += "Teleport Erfolgreich";
                    }
                    catch
                    {
                        Reply = "Fehler beim Teleportieren";
                    }
                    break;
                case "kill":
                    try
                    {
                        // Damage equal to current HP drives HP to zero, so Damage takes its
                        // respawn path.
                        dat.Damage(dat.HP, new Vector2(0, 0), "_________________");
                        Reply += "Kill Erfolgreich";
                    }
                    catch
                    {
                        Reply = "Fehler beim Kill";
                    }
                    break;
                case "heal":
                    try
                    {
                        // Negative damage of MaxHP adds to HP, and Damage clamps the result back
                        // to MaxHP.
                        dat.Damage(-dat.MaxHP, new Vector2(0, 0), "_________________");
                        Reply += "Heilen Erfolgreich";
                    }
                    catch
                    {
                        Reply = "Fehler beim Heilen";
                    }
                    break;
                default:
                    Reply += "Kommando wurde nicht gefunden";
                    break;
            }
            LogAppend(Reply);
        }
        catch(UnityException e)
        {
            Debug.LogWarning(e);
        }
    }

    public void LogAppend(string Message)
    {
        // Prepending puts the newest reply at the top.
        debugConsoleLog.text = Message + "\n" + debugConsoleLog.text;
    }
}
