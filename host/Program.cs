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
    /// <summary>
    /// The samples folder under host next to the built program supplies the default scene,
    /// resources and mesh.
    /// </summary>
    public static readonly string Samples = Path.Combine(AppContext.BaseDirectory, "host", "samples");

    public static int Main(string[] args)
    {
        // With no arguments the command is "help". A .jscene counts only as the sole argument;
        // "x.jscene y" falls to the switch and returns 2.
        var command = args.FirstOrDefault() ?? "help";
        // SceneInfoHolder reads these arguments itself, as the built program does.
        if (command == "--menu" || (args.Length == 1 && command.EndsWith(".jscene")))
            return MenuExample.Run(args);
        switch (command)
        {
            case "load":
                // Without arguments the bundled Sample_Room scene and its resource folder are
                // loaded.
                return Load(args.ElementAtOrDefault(1) ?? Path.Combine(Samples, "Sample_Room.jscene"),
                    args.ElementAtOrDefault(2) ?? Path.Combine(Samples, "Sample_Room"));
            case "load-http":
                return LoadOverHttp(args.ElementAtOrDefault(1) ?? "Sample_Room.jscene", args.ElementAtOrDefault(2) ?? "Sample_Room");
            case "walk":
                return Walk();
            case "builder":
                // The steps file is required; without it args[1] throws IndexOutOfRangeException.
                new BuilderExample(Console.Out).Run(File.ReadAllLines(args[1]));
                return 0;
            case "windows":
                return WindowsExample.Run(args.Skip(1).ToArray());
            case "serve":
                return TcpClientExample.Serve();
            case "client":
                return TcpClientExample.Client(args.Skip(1).ToArray());
            case "view-mesh":
                return ViewMesh(args.ElementAtOrDefault(1) ?? "Sample_Room/table.mesh");
            default:
                Console.WriteLine("commands: --menu FOLDER [--pick NAME] | SCENE.jscene | load [jscene] [resource folder] | load-http [jscene] [resource folder] | walk | view-mesh [path under samples] | builder steps-file | windows [east size] [south size] [east method] | serve | client [json command]...");
                // "help" exits with 0 and an unknown command with 2, both after printing the usage
                // line.
                return command == "help" ? 0 : 2;
        }
    }

    /// <summary>Runs frames until the task ends, then reports its fault, if any.</summary>
    public static bool Await(Task task, int maxFrames = 100000)
    {
        // Frames run until the task completes or maxFrames pass. A fault prints the inner
        // exception's type and message, and the whole exception too when HOST_TRACE is set. The
        // result is false for a fault or a task still running at the limit.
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

    private static MainScene Reporting(MainScene scene)
    {
        // Arrays that are null count as 0, and the loaded hierarchy is drawn after the counts.
        scene.CeramicSceneLoader.SceneLoadedEvent += s =>
        {
            Console.WriteLine($"SceneLoadedEvent: {s.objects?.Length ?? 0} objects, {s.surfaces?.Length ?? 0} surfaces");
            new Garlarel.Helpers.HierarchyDrawer().Draw(s);
        };
        // Progress prints with two decimals; a null argument prints nothing after "progress".
        scene.CeramicSceneLoader.SceneBuildedEvent += p => Console.WriteLine($"SceneBuildedEvent: progress {p?.Progress:0.00}");
        return scene;
    }

    /// <summary>
    /// One more frame runs before the hierarchy and rooms are printed, and the result is always 0.
    /// </summary>
    private static int PrintLoaded()
    {
        PlayerLoop.Step();
        Report.Hierarchy(Console.Out);
        Report.Rooms(Console.Out, SceneLoader.LoadedBuilding);
        return 0;
    }

    public static int Load(string jscene, string folder)
    {
        var scene = Reporting(MainScene.Create());
        // A fault or a timeout in the load returns 1 before anything is printed.
        if (!Await(scene.LocalSceneLoader.LoadScene(jscene, folder)))
            return 1;
        PrintLoaded();
        Console.WriteLine($"Observer at {Report.V(scene.Observer.transform.position)}, camera mode {scene.CameraModeHandler.Mode}");
        return 0;
    }

    /// <summary>The same scene through WebRequestDataProvider, served from the samples folder on loopback.</summary>
    public static int LoadOverHttp(string jscene, string folder)
    {
        // HOST_HTTP_PORT overrides the port 8811; a value that is not a number throws
        // FormatException.
        var port = int.Parse(Environment.GetEnvironmentVariable("HOST_HTTP_PORT") ?? "8811");
        // The using declaration keeps the server running until the method returns, after the load.
        using var server = new HttpFolderServer(Samples, port);
        var scene = Reporting(MainScene.Create());
        // Both paths are URLs under the server's prefix, so names relative to the samples folder
        // are served from it.
        scene.SceneLoader.PathToJson = server.Prefix + jscene;
        scene.SceneLoader.PathToResourcesFolder = server.Prefix + folder;
        if (!Await(scene.SceneLoader.RunAsync(new Garlarel.DataManagement.WebRequestDataProvider(scene.Settings))))
            return 1;
        return PrintLoaded();
    }

    /// <summary>CeramicMeshViewer downloads one mesh from the loopback server and shows it with corner lights.</summary>
    public static int ViewMesh(string path)
    {
        var port = int.Parse(Environment.GetEnvironmentVariable("HOST_HTTP_PORT") ?? "8811");
        using var server = new HttpFolderServer(Samples, port);
        var scene = MainScene.Create();
        var viewer = new GameObject("Mesh Viewer");
        // The viewer stays inactive while its fields are set, so its setup on activation already
        // sees them.
        viewer.SetActive(false);
        var component = viewer.AddComponent<Garlarel.Helpers.CeramicMeshViewer>();
        component.MeshLoader = scene.CeramicSceneLoader.MeshLoader;
        component.Settings = scene.Settings;
        component.MeshUrl = server.Prefix + path;
        component.Material = scene.Settings.PresetPool.Default;
        component.SetLights = true;
        viewer.SetActive(true);
        // Waits up to 2000 frames for either object, then one more frame; without a "Mesh" object
        // the result is 1.
        PlayerLoop.RunUntil(() => GameObject.Find("Lights") != null || GameObject.Find("Mesh") != null, 2000);
        PlayerLoop.Step();
        var mesh = GameObject.Find("Mesh");
        if (mesh == null)
        {
            Console.WriteLine("No mesh was shown.");
            return 1;
        }
        Report.Hierarchy(Console.Out, mesh);
        var lights = GameObject.Find("Lights");
        if (lights != null)
            Report.Hierarchy(Console.Out, lights);
        return 0;
    }

    /// <summary>Loads the sample, then walks a player through it and prints its room and the lights that are on.</summary>
    public static int Walk()
    {
        var scene = MainScene.Create();
        if (!Await(scene.LocalSceneLoader.LoadScene(Path.Combine(Samples, "Sample_Room.jscene"), Path.Combine(Samples, "Sample_Room"))))
            return 1;
        var player = new GameObject("Player");
        // Trigger colliders report contacts only when one side has a Rigidbody, and a kinematic
        // one keeps physics from moving the player.
        player.AddComponent<Rigidbody>().isKinematic = true;
        player.AddComponent<BoxCollider>().size = new Vector3(0.4f, 1.8f, 0.4f);
        var rooms = Garlarel.LightManagement.RoomManager.Instance.ToList();
        // Each room trigger prints when the player enters or leaves it.
        foreach (var trigger in rooms)
            trigger.PlayerInRoom.AddListener(inside => Console.WriteLine($"  {trigger.name}: player {(inside ? "entered" : "left")}"));
        // After each move, two frames run so the triggers can react before the rooms and the
        // lights that are on are printed.
        foreach (var position in new[] { new Vector3(-3, 0.9f, 1.5f), new Vector3(2, 0.9f, 1.5f), new Vector3(2, 0.9f, 6) })
        {
            player.transform.position = position;
            Console.WriteLine($"Player at {Report.V(position)}");
            PlayerLoop.Run(2);
            var inRooms = rooms.Where(r => r.lastValue).Select(r => r.name).ToList();
            Console.WriteLine($"  in: {(inRooms.Count == 0 ? "no room" : string.Join(", ", inRooms))}");
            Console.WriteLine($"  lights on: {string.Join(", ", LoadedSceneData.Lights.Where(l => l.Item1.enabled).Select(l => l.Item1.name))}");
        }
        // The ceiling of the first counterclockwise room on floor 0 is used; a floor with none
        // makes First throw.
        var ceiling = SceneLoader.LoadedBuilding.Floors[0].Rooms.First(r => !r.Ground.Clockwise).Ceiling.Surface;
        var grid = new GameObject("Light Grid").AddComponent<Garlarel.Lighting.LightGrid>();
        grid.LightPower = 50;
        grid.UpdateGrid(ceiling);
        // Grid lights are found in LoadedSceneData.Lights by their name "Grid Light".
        Console.WriteLine($"Light grid over the ceiling: {LoadedSceneData.Lights.Count(l => l.Item1.name == "Grid Light")} lights at "
            + string.Join(" ", LoadedSceneData.Lights.Where(l => l.Item1.name == "Grid Light").Select(l => Report.V(l.Item1.transform.position))));
        return 0;
    }
}
