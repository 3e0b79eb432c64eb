// The host example: plays Unity's part for the project's scripts. Each command builds what a scene
// would hold, adds the project's real components, runs the player loop and prints the result.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Garlarel;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static readonly string Samples = Path.Combine(AppContext.BaseDirectory, "host", "samples");

    public static int Main(string[] args)
    {
        var command = args.FirstOrDefault() ?? "help";
        switch (command)
        {
            case "load":
                return Load(args.ElementAtOrDefault(1) ?? Path.Combine(Samples, "Sample_Room.jscene"),
                    args.ElementAtOrDefault(2) ?? Path.Combine(Samples, "Sample_Room"));
            default:
                Console.WriteLine("commands: load [jscene] [resource folder]");
                return command == "help" ? 0 : 2;
        }
    }

    /// <summary>Runs frames until the task ends, then reports its fault, if any.</summary>
    public static bool Await(Task task, int maxFrames = 100000)
    {
        PlayerLoop.RunUntil(() => task.IsCompleted, maxFrames);
        if (task.IsFaulted)
        {
            var e = task.Exception.InnerException;
            Console.WriteLine($"{e.GetType().Name}: {e.Message}");
            if (Environment.GetEnvironmentVariable("HOST_TRACE") != null) Console.WriteLine(e);
            return false;
        }
        return task.IsCompleted;
    }

    public static int Load(string jscene, string folder)
    {
        var scene = MainScene.Create();
        scene.CeramicSceneLoader.SceneLoadedEvent += s => Console.WriteLine($"SceneLoadedEvent: {s.objects?.Length ?? 0} objects, {s.surfaces?.Length ?? 0} surfaces");
        scene.CeramicSceneLoader.SceneBuildedEvent += p => Console.WriteLine($"SceneBuildedEvent: progress {p?.Progress:0.00}");
        if (!Await(scene.LocalSceneLoader.LoadScene(jscene, folder)))
            return 1;
        PlayerLoop.Step();
        Report.Hierarchy(Console.Out);
        Report.Rooms(Console.Out, SceneLoader.LoadedBuilding);
        Console.WriteLine($"Observer at {scene.Observer.transform.position}, camera mode {scene.CameraModeHandler.Mode}");
        return 0;
    }
}
