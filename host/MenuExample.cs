// The scene menu job. Plays the "Menu" Unity scene: SceneInfoHolder reads the command line
// (--menu FOLDER, or a .jscene to open at once), MenuLoader and MenuCylinder lay out the folder's
// scenes, previews are made and reused, VR controllers (stand-in devices) move the player and the
// menu, ScenePicking picks the item the right controller points at, and its secondary button
// switches to "MainScene", where LoadingTypeManager hands the scene to TCPCommandHandler to load.
using System;
using System.IO;
using System.Linq;
using Garlarel;
using Garlarel.Menu;
using Garlarel.Menu.Navigation;
using Garlarel.Preview;
using Garlarel.SceneManagement.Loading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.XR;

public static class MenuExample
{
    /// <summary>
    /// Run puts these two devices in the connected list, and Stick and the button presses below set
    /// their usages.
    /// </summary>
    public static InputDevice Left = new InputDevice("Left controller", InputDeviceCharacteristics.Controller | InputDeviceCharacteristics.Left);
    public static InputDevice Right = new InputDevice("Right controller", InputDeviceCharacteristics.Controller | InputDeviceCharacteristics.Right);

    /// <summary>
    /// The prefab carries a sprite, a box collider, a TextMeshPro label child and a SelectableItem
    /// whose _parent is the item itself; MenuCylinder gets it as its item prefab.
    /// </summary>
    private static GameObject ItemPrefab()
    {
        var go = new GameObject("Menu Item");
        var item = go.AddComponent<MenuItem>();
        MainScene.Inspect(item, "_imageSize", new Vector2(1, 0.5f));
        MainScene.Inspect(item, "_textFieldSize", new Vector2(0, 0.2f));
        MainScene.Inspect(item, "_sprite", go.AddComponent<SpriteRenderer>());
        MainScene.Inspect(item, "_collider", go.AddComponent<BoxCollider>());
        var label = new GameObject("Name");
        label.transform.SetParent(go.transform, false);
        MainScene.Inspect(item, "_text", label.AddComponent<TMPro.TextMeshPro>());
        MainScene.Inspect(go.AddComponent<SelectableItem>(), "_parent", item);
        return go.AsPrefab();
    }

    /// <summary>The holder is left out where the scene is not to follow this program's command line.</summary>
    public static void BuildMenu() => BuildMenu(true);

    /// <summary>
    /// Registered as the "Menu" scene below, so switching to that scene builds these objects again.
    /// </summary>
    public static void BuildMenu(bool holder)
    {
        if (holder)
            new GameObject("Scene Info").AddComponent<SceneInfoHolder>();
        new GameObject("VR Input").AddComponent<VRInput>();

        // The head camera sits 1.6 up inside the player and the right controller 1.2 up, with
        // VRRotator turning relative to the head.
        var player = new GameObject("Player");
        var head = new GameObject("Head");
        head.AddComponent<Camera>();
        head.transform.SetParent(player.transform, false);
        head.transform.localPosition = new Vector3(0, 1.6f, 0);
        var controller = new GameObject("Right Controller");
        controller.transform.SetParent(player.transform, false);
        controller.transform.localPosition = new Vector3(0.2f, 1.2f, 0);
        player.AddComponent<VRMover>().Speed = 1;
        MainScene.Inspect(player.AddComponent<VRRotator>(), "camera", head.transform);

        var menu = new GameObject("Menu");
        var loader = menu.AddComponent<MenuLoader>();
        MainScene.Inspect(loader, "_itemSize", new Vector2(1, 0.5f));
        // The cylinder gets its layout values and the loader that supplies its items, and the
        // movement controller is linked back to the cylinder.
        var cylinder = menu.AddComponent<MenuCylinder>();
        MainScene.Inspect(cylinder, "_menuItemPrefab", ItemPrefab().GetComponent<MenuItem>());
        MainScene.Inspect(cylinder, "_countInRow", 4);
        MainScene.Inspect(cylinder, "_argDegrees", 120f);
        MainScene.Inspect(cylinder, "_verticalIndent", 0.2f);
        MainScene.Inspect(cylinder, "_radius", 3f);
        MainScene.Inspect(cylinder, "_loader", loader);
        var mover = menu.AddComponent<CylinderMovementController>();
        MainScene.Inspect(mover, "_menu", cylinder);
        MainScene.Inspect(mover, "_movementMultiplier", 0.1f);

        var picking = new GameObject("Scene Picking");
        // ScenePicking aims from the right controller's transform, so turning that transform
        // changes what it picks.
        MainScene.Inspect(picking.AddComponent<ScenePicking>(), "_line", picking.AddComponent<LineRenderer>());
        MainScene.Inspect(picking.GetComponent<ScenePicking>(), "_controller", controller.transform);
        MainScene.Inspect(picking.GetComponent<ScenePicking>(), "_menu", cylinder);
        MainScene.Inspect(picking.GetComponent<ScenePicking>(), "_indent", Vector3.zero);

        new GameObject("Preview", typeof(Camera), typeof(Light), typeof(PreviewGenerator));
        // The cache keeps at most 8 previews.
        new GameObject("Preview Cache").AddComponent<PreviewCache>().CacheSizeLimit = 8;
    }

    /// <summary>
    /// The axis stays set for the given frames, then is zeroed and one more frame runs, so the
    /// stick reads as released before the next step.
    /// </summary>
    private static void Stick(InputDevice device, Vector2 value, int frames)
    {
        device.Set(CommonUsages.primary2DAxis, value);
        PlayerLoop.Run(frames);
        device.Set(CommonUsages.primary2DAxis, Vector2.zero);
        PlayerLoop.Step();
    }

    public static int Run(string[] args)
    {
        // A pick name is taken only from exactly "--menu FOLDER --pick NAME"; any other shape
        // leaves it null.
        var pick = args.Length == 4 && args[2] == "--pick" ? args[3] : null;
        PlayerLoop.Install();
        LayerMask.Names[8] = "Preview";
        // Clearing the list first leaves only the two controllers above connected.
        InputDevices.Connected.Clear();
        InputDevices.Connected.Add(Left);
        InputDevices.Connected.Add(Right);
        // Registered before the first build, so any later switch back to "Menu" can rebuild it.
        SceneManager.Scenes["Menu"] = BuildMenu;
        BuildMenu();
        if (pick != null)
        {
            // SceneInfoHolder takes only "--menu FOLDER"; with more arguments it opens the main
            // scene (still empty here), where the primary button returns to the SceneFolder menu.
            SceneInfoHolder.Instance.SceneFolder = Path.GetFullPath(args[1]);
            PlayerLoop.Step();
            // The primary button is held for exactly one frame.
            Right.Set(CommonUsages.primaryButton, true);
            PlayerLoop.Step();
            Right.Set(CommonUsages.primaryButton, false);
        }
        // Registered only after the pick branch, so the main scene opened there is still empty.
        // Created with fresh false, it keeps the objects kept across loads, and the TCP server
        // starts on it.
        SceneManager.Scenes["MainScene"] = () => TcpClientExample.StartServer(MainScene.Create(false), TcpClientExample.Port);
        PlayerLoop.Step();
        // A single .jscene argument opens the main scene on the first frame, and then the menu is
        // skipped and the run waits for the load.
        if (SceneManager.ActiveScene == "MainScene")
            return AwaitScene();

        // Sorting by name makes the printed order stable and fixes which item is last.
        var items = UnityEngine.Object.FindObjectsOfType<MenuItem>().OrderBy(i => i.name).ToList();
        Console.WriteLine($"Menu folder: {SceneInfoHolder.Instance.SceneFolder}");
        Console.WriteLine(items.Count == 0 ? "No scenes found." : $"{items.Count} scenes:");
        foreach (var item in items)
            Console.WriteLine($"  {item.name}: {Path.GetFileName(item.JScene)} with {Path.GetFileName(item.ResourcesPath)}, at {Report.V(item.transform.position)}, size {Report.V(item.Renderer.bounds.size)}");
        // With no scenes nothing is picked and the run ends with 0.
        if (items.Count == 0)
            return 0;

        var generator = UnityEngine.Object.FindObjectOfType<PreviewGenerator>();
        // The first pass makes a preview for each item not in the cache and puts it there; the
        // second pass counts how many the cache returns instead of being made again.
        foreach (var pass in new[] { "first", "second" })
        {
            int made = 0, reused = 0;
            foreach (var item in items)
            {
                if (PreviewCache.Instance.TryGetPreview(item.gameObject, out _)) { reused++; continue; }
                var preview = generator.MakePreview(item.gameObject, Vector3.back, 64, 32, Color.gray, Vector3.zero);
                PreviewCache.Instance.PutPreview(item.gameObject, preview);
                made++;
            }
            Console.WriteLine($"Previews, {pass} pass: {made} made, {reused} reused");
        }

        var player = GameObject.Find("Player").transform;
        // The right stick pushed forward for 30 frames moves the player.
        Stick(Right, new Vector2(0, 1), 30);
        Console.WriteLine($"Right stick forward for 30 frames: player at {Report.V(player.position)}");
        // The left stick pushed sideways for one frame turns the player, and its yaw is printed.
        Stick(Left, new Vector2(30, 0), 1);
        Console.WriteLine($"Left stick right: player at {Report.V(player.position)}, turned {Report.F(player.eulerAngles.y)} degrees");
        // The right stick pushed sideways for one frame turns the menu, read from the Menu
        // object's yaw.
        Stick(Right, new Vector2(10, 0), 1);
        var menu = GameObject.Find("Menu").transform;
        Console.WriteLine($"Right stick sideways: player at {Report.V(player.position)}, menu turned {Report.F(menu.eulerAngles.y)} degrees");

        // Without a pick the last item by name is the target; with one, only an exact name match
        // counts.
        var target = pick == null ? items[items.Count - 1] : items.FirstOrDefault(i => i.name == pick);
        if (target == null)
        {
            Console.WriteLine($"No scene named \"{pick}\" in the menu: nothing picked.");
            return 1;
        }
        var controller = GameObject.Find("Right Controller").transform;
        // LookAt points the controller's forward axis at the item, and the next frame lets
        // ScenePicking pick along it.
        controller.LookAt(target.transform.position);
        PlayerLoop.Step();
        var picked = ScenePicking.Instance.PickedScene;
        Console.WriteLine($"Pointing at {target.name}: picked {(picked == null ? "nothing" : picked.Parent.name)}, moved to {Report.V(target.transform.position)}");

        // One frame with the secondary button down makes the holder take the picked scene and
        // switch to "MainScene".
        Right.Set(CommonUsages.secondaryButton, true);
        PlayerLoop.Step();
        Right.Set(CommonUsages.secondaryButton, false);
        Console.WriteLine($"Secondary button: holding {Path.GetFileName(SceneInfoHolder.Instance.JScene)}, scene {SceneManager.ActiveScene}");
        return AwaitScene();
    }

    /// <summary>Runs the main scene until the held scene is built, then prints it.</summary>
    private static int AwaitScene()
    {
        // With no scene held there is nothing to wait for, so the run ends with 0.
        if (!SceneInfoHolder.Instance.InfoHolded)
        {
            Console.WriteLine("Main scene open with no scene held.");
            return 0;
        }
        // Waits at most 5000 frames; the null-conditional covers frames where no loader exists
        // yet, and one more frame runs after the wait.
        PlayerLoop.RunUntil(() => CeramicSceneLoader.Instance?.CeramicScene != null && !CeramicSceneLoader.Instance.IsLoading, 5000);
        PlayerLoop.Step();
        // Checked again because RunUntil also stops at its frame limit.
        if (CeramicSceneLoader.Instance?.CeramicScene == null)
        {
            Console.WriteLine("No scene was loaded.");
            return 1;
        }
        Console.WriteLine($"Loaded {Path.GetFileName(SceneInfoHolder.Instance.JScene)}: {LoadedSceneData.Objects.Count} objects, {LoadedSceneData.Lights.Count} lights");
        Report.Rooms(Console.Out, SceneLoader.LoadedBuilding);
        return 0;
    }
}
