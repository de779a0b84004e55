/*
 * Keeps a scoreboard made of two parallel static arrays, names and scores, which the server owns.
 * Each instance running on the server sends both arrays to clients every frame, and clients
 * overwrite their copies. The owning client registers its display name two seconds after start and
 * redraws its text every UpdateTime seconds. On all other copies the text is removed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Mirror;
public class ScoreboardUpdater : NetworkBehaviour
{
    public Text ScoreboardText;
    public float UpdateTime = 0.5f;

    public static string[] Players = new string[0];
    public static int[] Scores = new int[0];
    struct PlayerScores
    {
        public static string[] Players = new string[0];
        public static int[] Scores = new int[0];
    }

    float lastUpdate;

    private void Start()
    {
        if (!hasAuthority || !isLocalPlayer)
        {
            Destroy(ScoreboardText);
            return;
        }
        // The first redraw waits two update periods, giving the first broadcast time to arrive.
        lastUpdate = Time.time + (UpdateTime * 2);

        StartCoroutine(WaitClient());
    }

    IEnumerator WaitClient()
    {
        yield return new WaitForSeconds(2f);
        // An empty display name is registered as "Debug".
        if(!string.IsNullOrEmpty(PlayerNameInput.DisplayName))
            CmdAddToDict(PlayerNameInput.DisplayName);
        else
            CmdAddToDict("Debug");
    }
    private void Update()
    {
        if(isServer)
        {
            // The host already holds the server arrays, so RpcGetDict skips the copy when isServer
            // is true.
            RpcGetDict(Players, Scores);
        }

        if (!hasAuthority || !isLocalPlayer)
            return;

        if(Time.time > lastUpdate)
        {
            lastUpdate = Time.time + UpdateTime;
            UpdateUI();
        }
    }

    /// <summary>
    /// Returns the index of the first entry equal to the item, or -1 if none matches.
    /// </summary>
    int ArrrayContains(string[] array, string item)
    {
        int i = -1;
        foreach (string c in array)
        {
            i++;
            if (c.Equals(item))
                return i;
        }
        return -1;
    }

    void UpdateUI()
    {
        string output = "";
        // This relies on Players and Scores having the same length. For example, {"A","B"} with
        // {2,0} gives "A: 2\nB: 0\n".
        for (int i = 0; i != Players.Length; i++)
            output += Players[i] + ": " + Scores[i] + "\n";

        ScoreboardText.text = output;
    }

    [Command]
    public void CmdAddToDict(string Name)
    {
        int i = ArrrayContains(Players, Name);

        // A name that is already registered keeps its slot and has its score set back to 0.
        if (i != -1)
        {
            Scores[i] = 0;
            return;
        }
        else
        {
            // The name and its zero score are appended together so the index of each name still
            // matches its score.
            Players = Players.Add(Name);
            Scores = Scores.Add(0);
        }
    }

    [ClientRpc]
    public void RpcGetDict(string[] pl, int[] sc)
    {
        if(!isServer)
        {
            Players = pl;
            Scores = sc;
        }    
    }

    [Command]
    public void CmdGetDict()
    {
        RpcGetDict(Players, Scores);
    }

    [Command]
    public void CmdAddScore(string Name)
    {
        // A point for a name that isn't registered is ignored.
        int i = ArrrayContains(Players, Name);

        if (i != -1)
        {
            Scores[i] = Scores[i] + 1;
        }
    }
}
