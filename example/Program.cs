// Does the engine's part: builds the scene, runs 50 frames a second and feeds the game the commands read from standard input.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
var scene = new Scene();
var clock = Stopwatch.StartNew();
long frames = 0, waitUntil = 0;
var line = Task.Run(Console.ReadLine);
while (true)
{
    Engine.Frame();
    Thread.Sleep((int)Math.Max(0, ++frames * 20 - clock.ElapsedMilliseconds));
    if (clock.ElapsedMilliseconds < waitUntil || !line.IsCompleted || line.Result == null && Application.isBatchMode) continue;
    if (line.Result == null) break;
    try { Run(line.Result); }
    catch (Exception e) { Console.WriteLine("Fehler: " + e.Message); }
    line = Task.Run(Console.ReadLine);
}

void Run(string command)
{
    string[] words = command.Split(' ');
    string rest = command.Substring(words[0].Length).Trim();
    switch (words[0])
    {
        case "name": scene.nameField.text = rest; scene.nameInput.SavePlayerName(); break;
        case "host": scene.mainMenu.HostLobby(); break;
        case "join":
            if (rest != "") scene.addressField.text = rest;
            scene.joinMenu.JoinLobby();
            break;
        case "key": Input.keysDown.Add(Enum.Parse<KeyCode>(rest)); break;
        case "axis": Input.axes[words[1]] = float.Parse(words[2]); break;
        case "mouse": Input.mousePosition = new Vector3(float.Parse(words[1]), float.Parse(words[2])); break;
        case "console":
            foreach (var console in UnityEngine.Object.FindObjectsOfType<DebugConsole>().Where(c => c.debugConsole.activeInHierarchy))
                console.OnCommandSend(rest);
            break;
        case "leave": scene.ui.Leave(); break;
        case "wait": waitUntil = clock.ElapsedMilliseconds + (long)(float.Parse(rest) * 1000); break;
        case "show":
            foreach (var obj in UnityEngine.Object.FindObjectsOfType<GameObject>())
            {
                Transform t = obj.transform;
                string text = obj.GetComponent<Text>()?.text ?? obj.GetComponent<TMP_InputField>()?.text ?? "";
                Console.WriteLine($"{obj.name} ({t.position.x:0.##}, {t.position.y:0.##}) {t.rotation.eulerAngles.z:0.#}° ({t.localScale.x:0.##}, {t.localScale.y:0.##}) {text.Replace("\n", " | ")}");
            }
            break;
        default: Console.WriteLine("Unbekannter Befehl: " + command); break;
    }
}
