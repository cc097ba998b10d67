using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Loads the example's scenes in this process; a second player is the example program itself.
static class Game
{
    static Game() => Scenes.Register();

    public static void Load(string scene, bool online = false)
    {
        foreach (GameObject go in Engine.objects.ToArray()) Object.Destroy(go);
        Input.keys.Clear();
        if (online) Environment.SetEnvironmentVariable("PHOTON_SERVER", "localhost:" + new Relay(0).port);
        Engine.Load(scene);
        Engine.Frame();
    }

    public static void Run(int frames)
    {
        for (int i = 0; i < frames; i++) Engine.Frame();
    }

    public static void RunUntil(Func<bool> done)
    {
        for (int i = 0; i < 1000 && !done(); i++)
        {
            Engine.Frame();
            Thread.Sleep(10);
        }
        Assert.True(done());
        // Scripts that updated before the change see it in the next frame.
        Engine.Frame();
    }

    public static GameObject Find(string name) => GameObject.Find(name);
    public static int Count(string name) => Engine.objects.Count(go => go.name == name);
    public static void Click(string name, int index = 0) => Scenes.Find(name, index).GetComponent<Button>().onClick.Invoke();
    public static string Skin(GameObject tank) => tank.transform.FindChild("Hull").GetComponent<MeshRenderer>().sharedMaterials[0].name;

    // Runs the example with these commands while this player's frames go on; returns what it printed.
    public static string SecondPlayer(string scene, string commands)
    {
        var start = new ProcessStartInfo("dotnet", "example.dll " + scene) { RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = AppContext.BaseDirectory };
        using Process player = Process.Start(start);
        player.StandardInput.Write(commands + "\nquit\n");
        var output = player.StandardOutput.ReadToEndAsync();
        RunUntil(() => player.HasExited);
        return output.Result;
    }
}
