/*
 * Loads the sample room scene from disk, over HTTP, and from edited or broken copies, then checks
 * the GameObjects, rooms, lights, materials and log lines that result. Most tests create a fresh
 * MainScene and block on its loader through Program.Await. LoadChanged applies a JSON edit to the
 * sample, writes it to a temp file, loads it with a DiskDataProvider, and captures Debug output
 * during the load. Later tests feed hand-written bytes to the mesh and contour loaders, check
 * their formats and error reports, and check matrix conversion between the file's z-up axes and
 * Unity's y-up. Parallel runs are disabled for the assembly because tests share static state such
 * as SceneLoader, LoadedSceneData, Debug.Sink and the render pipeline setting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Garlarel;
using Garlarel.DataManagement;
using Garlarel.Exceptions;
using Garlarel.SceneManagement.DTOs;
using Garlarel.SceneManagement.Loading;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SceneLoadingTests
{
    /// <summary>
    /// The scene description file; Folder beside it holds the resources it refers to.
    /// </summary>
    private static readonly string Jscene = Path.Combine(Program.Samples, "Sample_Room.jscene");
    private static readonly string Folder = Path.Combine(Program.Samples, "Sample_Room");

    /// <summary>
    /// Writes the scene hierarchy as text and drops every line that mentions Observer, so the
    /// hierarchies of two loads can be compared as strings.
    /// </summary>
    private static string Tree()
    {
        var text = new StringWriter();
        Report.Hierarchy(text);
        return string.Join("\n", text.ToString().Split('\n').Where(l => !l.Contains("Observer")));
    }

    [Fact]
    public void LoadsTheSampleSceneFromDisk()
    {
        var scene = MainScene.Create();
        Assert.True(Program.Await(scene.LocalSceneLoader.LoadScene(Jscene, Folder)));

        var table = GameObject.Find("Table meshPart");
        Assert.Equal(36, table.GetComponent<MeshFilter>().sharedMesh.vertexCount);
        Assert.Equal("Wood", table.GetComponent<MeshRenderer>().sharedMaterial.name);
        var room = SceneLoader.LoadedBuilding.Floors[0].Rooms.Single(r => !r.Ground.Clockwise);
        Assert.Equal("Tile1", room.Ground.Surface.Material.name);
        // Each light entry pairs the Light component (Item1) with a second item whose name
        // identifies it; the lamp's world position is checked.
        Assert.Equal(new Vector3(2, 2.5f, 1.5f), LoadedSceneData.Lights.Single(l => l.Item2.name == "Ceiling lamp").Item1.transform.position);
        var green = GameObject.Find("Green window").GetComponent<GreenWindow>();
        Assert.Equal(1, green.YellowWindowCount);
        Assert.Equal(3, green.transform.Find("Row row1").childCount);

        // A surface given a new guid leaves no empty entry for the wallpaper step to trip on.
        GuidDictionary.LoadedSurfaces.Values.First().Guid = Guid.NewGuid().ToString();
        // Runs the wallpaper step with no painters after the guid change, and it must not throw.
        scene.CeramicSceneLoader.WallpaperLoader.Load(new CeramicPainter[0], scene.CeramicSceneLoader.ObjectsStorage, null);
    }

    [Fact]
    public void LoadsTheSameSceneOverHttp()
    {
        var disk = MainScene.Create();
        Assert.True(Program.Await(disk.LocalSceneLoader.LoadScene(Jscene, Folder)));
        // Reference hierarchy from the disk load; the HTTP load below must produce exactly the
        // same text.
        var expected = Tree();

        // Serves the samples folder on port 8812; the using declaration disposes the server when
        // the test ends.
        using var server = new HttpFolderServer(Program.Samples, 8812);
        var scene = MainScene.Create();
        scene.SceneLoader.PathToJson = server.Prefix + "Sample_Room.jscene";
        scene.SceneLoader.PathToResourcesFolder = server.Prefix + "Sample_Room";
        // Same scene and resources, this time fetched through server URLs by a
        // WebRequestDataProvider.
        Assert.True(Program.Await(scene.SceneLoader.RunAsync(new WebRequestDataProvider(scene.Settings))));
        Assert.Equal(expected, Tree());

        // A missing file must fault both the stream request and the size request with a
        // NetworkException as the task's inner exception. The loop is pumped until each task
        // completes, with a limit of 2000.
        var missing = new WebRequestDataProvider(scene.Settings).GetStreamAsync(server.Prefix + "nothing.png");
        PlayerLoop.RunUntil(() => missing.IsCompleted, 2000);
        Assert.IsType<NetworkException>(missing.Exception.InnerException);
        var size = new WebRequestDataProvider(scene.Settings).GetSizeAsync(server.Prefix + "nothing.png");
        PlayerLoop.RunUntil(() => size.IsCompleted, 2000);
        // If the task completed without a fault, ?. yields null and the type check fails.
        Assert.IsType<NetworkException>(size.Exception?.InnerException);
    }

    [Fact]
    public void WalkingIntoTheRoomTurnsItsLightOn()
    {
        var scene = MainScene.Create();
        Assert.True(Program.Await(scene.LocalSceneLoader.LoadScene(Jscene, Folder)));
        // The player needs a Rigidbody and a collider, since Unity raises trigger events only when
        // a Rigidbody is involved.
        var player = new GameObject("Player");
        player.AddComponent<Rigidbody>();
        player.AddComponent<BoxCollider>();
        var lamp = LoadedSceneData.Lights.Single(l => l.Item2.name == "Ceiling lamp").Item1;

        // (2,1,1.5) stands under the lamp at (2,2.5,1.5), while (2,1,8) is outside the room. Each
        // move gets two frames before the lamp is checked.
        player.transform.position = new Vector3(2, 1, 1.5f);
        PlayerLoop.Run(2);
        Assert.True(lamp.enabled);
        player.transform.position = new Vector3(2, 1, 8);
        PlayerLoop.Run(2);
        Assert.False(lamp.enabled);
    }

    [Fact]
    public void ABrokenSceneFileIsReportedWithItsLineAndTheNextSceneStillLoads()
    {
        var path = Path.GetTempFileName();
        File.WriteAllText(path, "{\"scene\": {\n\"objects\": ]\n}}");
        var log = new List<string>();
        var scene = MainScene.Create();
        // Both loads share one loader, the way the load_scene command runs it.
        bool Load(string jscene)
        {
            scene.SceneLoader.PathToJson = jscene;
            scene.SceneLoader.PathToResourcesFolder = Folder;
            return Program.Await(scene.SceneLoader.RunAsync(new DiskDataProvider()));
        }
        // Log lines go into the list during the loads. The finally block restores stderr even if
        // an assertion fails.
        Debug.Sink = log.Add;
        try
        {
            // A broken file still counts as a finished run; the failure is reported only through
            // the log.
            Assert.True(Load(path));
            File.WriteAllText(path, "");
            Assert.True(Load(path));
        }
        finally
        {
            Debug.Sink = Console.Error.WriteLine;
        }
        Assert.Contains(log, l => l.Contains("Scene parse error. Bad character on line 2") && l.EndsWith("\"objects\": ]"));
        Assert.Contains(log, l => l.Contains("Scene parse error. Bad character on line 0"));

        // After two failed parses, the same loader still builds the real scene.
        Assert.True(Load(Jscene));
        Assert.NotNull(GameObject.Find("Table meshPart"));
    }

    /// <summary>Loads the sample scene changed by the given edit, the way the load_scene command does.</summary>
    private static (MainScene, List<string>) LoadChanged(Action<JObject> change)
    {
        var json = JObject.Parse(File.ReadAllText(Jscene));
        change((JObject)json["scene"]);
        // The temp name is fixed, so each call overwrites the previous edited copy.
        var path = Path.Combine(Path.GetTempPath(), "Changed_Room.jscene");
        File.WriteAllText(path, json.ToString());
        var scene = MainScene.Create();
        scene.SceneLoader.PathToJson = path;
        scene.SceneLoader.PathToResourcesFolder = Folder;
        var log = new List<string>();
        Debug.Sink = log.Add;
        try
        {
            Assert.True(Program.Await(scene.SceneLoader.RunAsync(new DiskDataProvider())));
        }
        finally
        {
            Debug.Sink = Console.Error.WriteLine;
        }
        Assert.Contains(log, l => l.StartsWith("Scene building finished"));
        return (scene, log);
    }

    [Fact]
    public void ASceneWithoutSomeOfItsPartsStillLoads()
    {
        // Each call drops or alters one part (plan, rows, an area type of 9, a painter's guids),
        // and every load must still finish. Type 9 is the only case that logs an error.
        LoadChanged(s => s.Remove("plan"));
        LoadChanged(s => s.Remove("rows"));
        var (_, log) = LoadChanged(s => s["areas"][0]["type"] = 9);
        Assert.Contains("Error: Unsupported area type: 9", log);
        LoadChanged(s => { ((JObject)s["painters"][0]).Remove("guid"); ((JObject)s["painters"][0]).Remove("parent_guid"); });
        // A mirror surface with no shape gets no mesh and no reflection.
        LoadChanged(s => ((JArray)s["surfaces"]).Add(JObject.FromObject(new { guid = Guid.NewGuid().ToString(), type = "Face", visible = true, Material = "Mirror", matrix = s["surfaces"][0]["matrix"] })));
    }

    [Fact]
    public void AnAreasOwnShapeIsLoadedBesideItsClippedShape()
    {
        // The contour is stored under its path exactly as written in the file, including the "./"
        // prefix.
        var (scene, _) = LoadChanged(s => s["areas"][0]["shape"] = "./window_black.contour");
        Assert.True(scene.CeramicSceneLoader.ObjectsStorage.Contours.ContainsKey("./window_black.contour"));
    }

    [Fact]
    public void TheRoomProbeIsMovedByTheSceneOffsetInWorldSpace()
    {
        LoadChanged(s =>
        {
            // Offsets the scene by (1,0,0) and gives room r1 a quarter-turn matrix that moves it
            // by (4,0,0) along the file's x axis.
            s["ground_position"] = new JArray(1, 0, 0);
            s["plan"]["floors"][0]["rooms"]["r1"]["matrix"] = JArray.Parse("[[0,1,0,0],[-1,0,0,0],[0,0,1,0],[4,0,0,1]]");
        });
        var room = CeramicSceneLoader.Instance.CeramicScene.plan.floors[0].rooms["r1"];
        // Expected probe spot: the room's local bounds centre, moved by the room matrix converted
        // to Unity axes, minus the scene offset.
        var expected = room.matrix.ToUnityMatrix(CoordinateSystemOrientation.ZUpRightHanded).MultiplyPoint(Garlarel.Utils.BoundsUtils.ToUnityBounds(room.local_aabb).center) - SceneLoader.SceneOffset;
        Assert.True(Vector3.Distance(expected, GameObject.Find("ReflectionProbe").transform.position) < 1E-4f);
    }

    [Fact]
    public void SurfacesOfADestroyedSceneStopListeningToTheVisibilityToggle()
    {
        // Two scenes are loaded one after the other; the test name calls the first one destroyed.
        Assert.True(Program.Await(MainScene.Create().LocalSceneLoader.LoadScene(Jscene, Folder)));
        Assert.True(Program.Await(MainScene.Create().LocalSceneLoader.LoadScene(Jscene, Folder)));
        // The delegate field is private and static, so it is read through reflection.
        var toggle = typeof(BuildModeToggle).GetField("OnSurfacesVisionChange", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
        ((Action<bool>)toggle.GetValue(null))(true);
        // Unity's overloaded == treats a destroyed object as null, while "is not null" still sees
        // the reference. Together they find any subscriber whose mesh object has been destroyed.
        Assert.DoesNotContain(((Action<bool>)toggle.GetValue(null)).GetInvocationList(), d => d.Target is Surface surface && surface.Mesh is not null && surface.Mesh == null);
    }

    [Fact]
    public void LayeredMaterialsTakeEachLayersOwnData()
    {
        var scene = MainScene.Create();
        // Only layers 0 and 2 are given: red in "Material 0" and blue in "Material 2". The blue
        // data must end up in _BaseColor1, the second present layer.
        var material = Newtonsoft.Json.JsonConvert.DeserializeObject<CeramicMaterial>(
            "{\"pbr_opacity\": 1, \"Material 0\": {\"Lit\": {\"pbr_base\": 1, \"pbr_base_color\": [1, 0, 0]}}, \"Material 2\": {\"Lit\": {\"pbr_base\": 1, \"pbr_base_color\": [0, 0, 1]}}}");
        // Switches the graphics settings to HDRP for this call; finally puts the setting back to
        // null.
        UnityEngine.Rendering.GraphicsSettings.renderPipelineAsset = new UnityEngine.Rendering.HighDefinition.HDRenderPipelineAsset();
        try
        {
            var result = material.ToUnityMaterial("Layered", scene.Settings.PresetPool, scene.CeramicSceneLoader.ObjectsStorage, true, null);
            Assert.Equal((1f, 0f, 0f), (result.GetColor("_BaseColor0").r, result.GetColor("_BaseColor0").g, result.GetColor("_BaseColor0").b));
            Assert.Equal((0f, 0f, 1f), (result.GetColor("_BaseColor1").r, result.GetColor("_BaseColor1").g, result.GetColor("_BaseColor1").b));
        }
        finally
        {
            UnityEngine.Rendering.GraphicsSettings.renderPipelineAsset = null;
        }
    }

    [Fact]
    public void AMirrorProbeFacesThePlaneWithTheLargestArea()
    {
        var scene = MainScene.Create();
        var mirror = new GameObject("Mirror", typeof(MeshFilter));
        // Three triangles of two sizes facing -z (area 3), and one larger single triangle facing +x (area 2.5).
        mirror.GetComponent<MeshFilter>().sharedMesh = new Mesh
        {
            vertices = new[]
            {
                new Vector3(0, 0, 0), new Vector3(0, 2, 0), new Vector3(2, 0, 0),
                new Vector3(2, 0, 0), new Vector3(2, 1, 0), new Vector3(3, 0, 0),
                new Vector3(3, 0, 0), new Vector3(3, 1, 0), new Vector3(4, 0, 0),
                new Vector3(5, 0, 0), new Vector3(5, 0, -2), new Vector3(5, 2.5f, 0)
            },
            triangles = Enumerable.Range(0, 12).ToArray()
        };
        // The probe's orientation is checked only after SceneBuildedEvent has run.
        var probe = scene.CeramicSceneLoader.ReflectionLoader.LoadPlanarReflection(mirror, 0);
        scene.CeramicSceneLoader.SceneBuildedEvent(null);
        // The -z plane wins on total area, 2 + 0.5 + 0.5 = 3, over the single +x triangle's 2.5.
        // So areas are summed per plane instead of taking the biggest triangle.
        Assert.True(Vector3.Distance(new Vector3(0, 0, -1), probe.transform.localRotation * Vector3.up) < 1E-4f);
    }

    private static MemoryStream Bytes(Action<BinaryWriter> write)
    {
        var stream = new MemoryStream();
        // leaveOpen is true, so disposing the writer keeps the stream usable; it is then rewound
        // for reading.
        using (var w = new BinaryWriter(stream, Encoding.ASCII, true))
            write(w);
        stream.Position = 0;
        return stream;
    }

    private static CeramicMeshLoader MeshLoader()
    {
        var loader = new GameObject("Loader").AddComponent<CeramicMeshLoader>();
        // The test sets the signature and magic itself, so the bytes it writes below match what
        // the loader expects.
        loader.Signature = "CMESH";
        loader.Magic = new byte[] { 1, 2 };
        return loader;
    }

    [Fact]
    public void MeshBlocksAttachToTheLatestMeshAndFaultsAreWrapped()
    {
        var loader = MeshLoader();
        void Block(BinaryWriter w, int attribute, float[] values)
        {
            // Each block is the magic bytes, the attribute id, the ints 12 and 1, the byte length
            // (4 per float), then the floats.
            w.Write(new byte[] { 1, 2 });
            w.Write(attribute); w.Write(12); w.Write(1); w.Write(values.Length * 4);
            foreach (var v in values) w.Write(v);
        }
        var triangle = new float[] { 0, 0, 0, 1, 0, 0, 0, 1, 0 };
        var meshes = loader.Load(Bytes(w =>
        {
            w.Write(Encoding.ASCII.GetBytes("CMESH"));
            // The first vertex block starts mesh 0 with one triangle. The second starts mesh 1
            // with six vertices. The texture block then attaches to mesh 1, the latest mesh, which
            // gets 6 uvs while mesh 0 gets none.
            Block(w, (int)MeshAttributes.Vertices, triangle);
            Block(w, (int)MeshAttributes.Vertices, triangle.Concat(triangle).ToArray());
            Block(w, (int)MeshAttributes.TexCoords, new float[18]);
        }));
        Assert.Equal(new[] { 0, 1 }, meshes.Select(m => m.MaterialIndex));
        // The file's z up becomes Unity's y up.
        Assert.Equal(new Vector3(0, 0, 1), meshes[0].Meshes[0].vertices[2]);
        Assert.Empty(meshes[0].Meshes[0].uv);
        Assert.Equal(6, meshes[1].Meshes[0].uv.Length);

        // Loader faults arrive wrapped in CeramicMeshLoadingException, with the original message
        // in InnerException.
        var wrongSignature = Assert.Throws<CeramicMeshLoadingException>(() => loader.Load(Bytes(w => w.Write(Encoding.ASCII.GetBytes("OTHER")))));
        Assert.Contains("Signature not found", wrongSignature.InnerException.Message);
        var unknown = Assert.Throws<CeramicMeshLoadingException>(() => loader.Load(Bytes(w =>
        {
            w.Write(Encoding.ASCII.GetBytes("CMESH"));
            Block(w, 99, triangle);
        })));
        Assert.Contains("Unknown attribute type: 99", unknown.InnerException.Message);
    }

    [Fact]
    public void ATruncatedContourFileGivesItsBytePosition()
    {
        var loader = new GameObject("Loader").AddComponent<CeramicContourLoader>();
        var e = Assert.Throws<CeramicContourLoadingException>(() => loader.Load(Bytes(w =>
        {
            // Three ints and five floats, 32 bytes in all; the reported ByteNumber of 32 is the
            // end of the data.
            w.Write(1); w.Write(0); w.Write(2);
            w.Write(1f); w.Write(2f); w.Write(0f); w.Write(0f);
            w.Write(3f);
        })));
        Assert.Equal(32, e.ByteNumber);
    }

    [Fact]
    public void MatricesSwapYAndZOnBothSides()
    {
        var json = "[[1,0,0,0],[0,0,1,0],[0,-1,0,0],[2,3,4,1]]";
        var matrix = Newtonsoft.Json.JsonConvert.DeserializeObject<CeramicMatrix4x4>(json);
        var unity = matrix.ToUnityMatrix(CoordinateSystemOrientation.ZUpRightHanded);
        // The JSON's last row (2,3,4) comes out as the Unity translation (2,4,3), with y and z
        // swapped.
        Assert.Equal(new Vector3(2, 4, 3), (Vector3)unity.GetColumn(3));
        // A quarter turn about the file's x axis stays a quarter turn about Unity's x axis.
        Assert.Equal(new Vector3(0, 0, -1), unity.MultiplyVector(Vector3.up));
        var back = CeramicMatrix4x4.FromUnityMatrix4x4(unity);
        // Converting back must rebuild the same JSON.
        Assert.Equal(JsonDtoText(matrix), JsonDtoText(back));
    }

    /// <summary>
    /// The axis swap can produce negative zeros, so "-0.0" is written as "0.0" before comparing.
    /// </summary>
    private static string JsonDtoText(object o) => Newtonsoft.Json.JsonConvert.SerializeObject(o).Replace("-0.0", "0.0");
}

/// <summary>
/// The preset pool's name changes with the active render pipeline once a frame has been stepped
/// after the switch.
/// </summary>
public class PresetPoolTests
{
    [Fact]
    public void ThePresetPoolFollowsTheRenderPipeline()
    {
        var scene = MainScene.Create();
        try
        {
            UnityEngine.Rendering.GraphicsSettings.renderPipelineAsset = new UnityEngine.Rendering.HighDefinition.HDRenderPipelineAsset();
            PlayerLoop.Step();
            Assert.Equal("HighDefinition", scene.Settings.PresetPool.Name);
            UnityEngine.Rendering.GraphicsSettings.renderPipelineAsset = null;
            PlayerLoop.Step();
            Assert.Equal("Builtin", scene.Settings.PresetPool.Name);
        }
        finally
        {
            UnityEngine.Rendering.GraphicsSettings.renderPipelineAsset = null;
        }
    }
}
