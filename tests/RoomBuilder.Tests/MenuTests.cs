/*
 * Tests the scene menu in two ways. One test runs the built program in a child process on the
 * sample menu folder and checks its printed log. The others build the menu in this process and
 * advance the player loop by hand. The two tests that build the menu first install the loop and
 * destroy every root object, so that object searches find only what that test made. These tests
 * share static state, such as the SceneManager scene table, ScenePicking.Instance and
 * SceneInfoHolder.Instance.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Garlarel.Menu;
using Garlarel.Menu.Navigation;
using UnityEngine;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// As the assertions below require, this folder holds Blue Bath and Grey Kitchen, each with a
    /// scene and a preview, plus an Unfinished folder that yields no items.
    /// </summary>
    private static readonly string Folder = Path.Combine(Program.Samples, "menu");

    /// <summary>SceneInfoHolder reads the program's own command line, so the job runs as a program.</summary>
    private static string RunProgram(params string[] args)
    {
        var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "RoomBuilder.dll"));
        foreach (var a in args)
            start.ArgumentList.Add(a);
        start.Environment["HOST_TCP_PORT"] = "8815";
        using var process = Process.Start(start);
        // Stderr is read asynchronously while stdout is read to its end, so the child cannot block
        // on a full error pipe while this thread waits on the other stream.
        var log = process.StandardError.ReadToEndAsync();
        var output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        // Both streams are joined so that an assertion can match a line from either one.
        return output + log.Result;
    }

    [Fact]
    public void TheMenuListsTheFolderAndLoadsThePickedScene()
    {
        var output = RunProgram("--menu", Folder);
        Assert.Contains("2 scenes:", output);
        Assert.Contains("Blue Bath: Blue_Bath.jscene with Blue_Bath, at (0.00, 0.00, 3.00)", output);
        // On the second pass both previews are reused and none are made, so previews are cached
        // between passes.
        Assert.Contains("Previews, second pass: 0 made, 2 reused", output);
        Assert.Contains("Pointing at Grey Kitchen: picked Grey Kitchen", output);
        Assert.Contains("Loaded Grey_Kitchen.jscene", output);
        Assert.Contains("Scene building finished", output);
        // No exception text may appear in either stream.
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("Room floor 38700BEE", output);
    }

    [Fact]
    public void OnlySubfoldersWithASceneAndAPreviewAreItems()
    {
        var loader = new GameObject("Loader").AddComponent<MenuLoader>();
        MainScene.Inspect(loader, "_itemSize", new Vector2(1, 0.5f));
        var items = loader.GetItems(Folder);
        // The order of GetItems is not asserted, so the names are sorted before they are compared.
        Assert.Equal(new[] { "Blue Bath", "Grey Kitchen" }, items.Select(i => i.Name).OrderBy(n => n));
        // A 64 x 32 preview fits 1 unit wide; a 48 x 48 one 0.5 high.
        Assert.Equal(new Vector3(1, 0.5f, 0), items.Single(i => i.Name == "Blue Bath").Sprite.bounds.size);
        Assert.Equal(new Vector3(0.5f, 0.5f, 0), items.Single(i => i.Name == "Grey Kitchen").Sprite.bounds.size);
        // A folder that does not exist gives null, while a folder with no complete subfolder gives
        // an empty list.
        Assert.Null(loader.GetItems(Path.Combine(Folder, "missing")));
        Assert.Empty(loader.GetItems(Path.Combine(Folder, "Unfinished")));
    }

    [Fact]
    public void ItemsFillRowsAroundTheCylinderAndTheControllerPicksOne()
    {
        PlayerLoop.Install();
        foreach (var root in UnityEngine.SceneManagement.SceneManager.GetRootGameObjects())
            UnityEngine.Object.DestroyImmediate(root);
        MenuExample.BuildMenu(false);
        var cylinder = UnityEngine.Object.FindObjectOfType<MenuCylinder>();
        var positions = cylinder.MenuItemPositions(0.7f).Take(5).ToList();
        // Four to a row 30 degrees apart, then the next row one item height and indent lower.
        Assert.True(Vector3.Distance(new Vector3(0, 0, 3), positions[0]) < 1E-4f);
        // Item 3 is three 30 degree steps round, which is 90 degrees, at the same radius of 3.
        Assert.True(Vector3.Distance(Quaternion.Euler(0, 90, 0) * new Vector3(0, 0, 3), positions[3]) < 1E-4f);
        Assert.True(Vector3.Distance(new Vector3(0, -0.9f, 3), positions[4]) < 1E-4f);

        var loader = cylinder.GetComponent<MenuLoader>();
        cylinder.FillItems(loader.GetItems(Folder));
        PlayerLoop.Step();
        var kitchen = UnityEngine.Object.FindObjectsOfType<MenuItem>().Single(i => i.name == "Grey Kitchen");
        var controller = GameObject.Find("Right Controller").transform;
        // Aiming the right controller at the kitchen item and stepping one frame lets picking see
        // the new aim.
        controller.LookAt(kitchen.transform.position);
        PlayerLoop.Step();
        Assert.Same(kitchen, ScenePicking.Instance.PickedScene.Parent);
        // Grey Kitchen is the second item, 30 degrees round at radius 3: (3 sin 30, 0, 3 cos 30) =
        // (1.5, 0, 2.6). The picked item moves 0.5 along its own forward from there.
        Assert.True(Vector3.Distance(new Vector3(1.5f, 0, 2.6f) + kitchen.transform.forward * 0.5f, kitchen.transform.position) < 0.01f);
        // Pointing straight back aims away from both filled items, so nothing is picked and the
        // kitchen returns to its resting place.
        controller.LookAt(controller.position + Vector3.back);
        PlayerLoop.Step();
        Assert.Null(ScenePicking.Instance.PickedScene);
        Assert.True(Vector3.Distance(new Vector3(1.5f, 0, 2.6f), kitchen.transform.position) < 0.01f);
    }

    [Fact]
    public void TheMenuOpenedAgainKeepsOneSceneInfoHolder()
    {
        PlayerLoop.Install();
        foreach (var root in UnityEngine.SceneManagement.SceneManager.GetRootGameObjects())
            UnityEngine.Object.DestroyImmediate(root);
        // Loading a scene by name runs these builders, so reopening the menu rebuilds it and the
        // main scene adds nothing.
        UnityEngine.SceneManagement.SceneManager.Scenes["Menu"] = MenuExample.BuildMenu;
        UnityEngine.SceneManagement.SceneManager.Scenes["MainScene"] = () => { };
        MenuExample.BuildMenu();
        // The test runner's command line opens the main scene; the menu is then opened again.
        PlayerLoop.Run(2);
        SceneInfoHolder.Instance.LoadMenu();
        PlayerLoop.Run(2);
        // However often the menu is opened, only one SceneInfoHolder may remain.
        Assert.Single(UnityEngine.Object.FindObjectsOfType<SceneInfoHolder>());
    }

    [Fact]
    public void APreviewIsCachedWhenTheOtherKindFillsTheLimit()
    {
        // With a limit of 1, a cached preview of one kind must not stop a preview of the other
        // kind from being cached. Both orders are checked.
        GameObject a = new GameObject("A"), b = new GameObject("B");
        var singleFirst = new GameObject("Preview Cache").AddComponent<Garlarel.Preview.PreviewCache>();
        singleFirst.CacheSizeLimit = 1;
        singleFirst.PutPreview(a, new Texture2D(1, 1));
        singleFirst.PutPreview(new[] { a, b }, new Texture2D(1, 1));
        Assert.True(singleFirst.TryGetPreview(new[] { a, b }, out _));
        var setFirst = new GameObject("Preview Cache").AddComponent<Garlarel.Preview.PreviewCache>();
        setFirst.CacheSizeLimit = 1;
        setFirst.PutPreview(new[] { a, b }, new Texture2D(1, 1));
        setFirst.PutPreview(a, new Texture2D(1, 1));
        Assert.True(setFirst.TryGetPreview(a, out _));
    }
}
