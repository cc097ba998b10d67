// The host: loads the first scene, then turns typed commands, one a line, into input and frames.
using System;
using System.Globalization;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

// From here on parsing and printing use the invariant culture, so "0.5" reads as one half on any
// machine locale.
CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
Scenes.Register();
Engine.Load(args.Length > 0 ? args[0] : "Connexion");
// The player has run a first frame before anyone can click.
Engine.Frame();
for (string line; (line = Console.ReadLine()) != null && line != "quit";)
{
    // At most three parts, so typed text keeps its spaces: "type Pseudo tank fan" gives words[2] =
    // "tank fan".
    string[] words = line.Split(' ', 3);
    try
    {
        switch (words[0])
        {
            case "type": Scenes.Find(words[1]).GetComponent<InputField>().text = words.Length > 2 ? words[2] : ""; break;
            // The optional number picks among active objects of that name in Engine.objects order,
            // so "click btCreat 1" presses the second one.
            case "click": Scenes.Find(words[1], words.Length > 2 ? int.Parse(words[2]) : 0).GetComponent<Button>().onClick.Invoke(); break;
            case "scroll": Scenes.Find(words[1]).GetComponent<Scrollbar>().value = float.Parse(words[2]); break;
            case "press": Input.keys.Add(Enum.Parse<KeyCode>(words[1])); break;
            case "release": Input.keys.Remove(Enum.Parse<KeyCode>(words[1])); break;
            case "mouse": Input.axes["Mouse " + words[1]] = float.Parse(words[2]); break;
            case "run":
                // Each frame is followed by a 20 ms pause, which gives the relay's reader thread
                // time to queue messages before the next frame dispatches them.
                for (int i = 0; i < int.Parse(words[1]); i++)
                {
                    Engine.Frame();
                    Thread.Sleep(20);
                }
                break;
            case "show": Console.Write(Scenes.Show()); break;
            default: Console.WriteLine("unknown command: " + line); break;
        }
    }
    catch (Exception e) { Console.WriteLine(e.Message); }
}
