// The host example's stand-in for the "MainScene" Unity scene: the GameObjects it would hold with
// the project's real components on them, wired as the Unity inspector would wire them.
using System.Reflection;
using Garlarel;
using Garlarel.Core;
using Garlarel.DataManagement;
using Garlarel.SceneLoading;
using Garlarel.SceneManagement.Loading;
using Garlarel.UI;
using UnityEngine;

public class MainScene
{
    public Settings Settings;
    public Camera Camera;
    public CeramicSceneLoader CeramicSceneLoader;
    public SceneLoader SceneLoader;
    public LocalSceneLoader LocalSceneLoader;
    public CameraModeHandler CameraModeHandler;
    public GameObject Observer;

    /// <summary>Sets a serialized field, public or private, as the inspector does.</summary>
    public static void Inspect(object target, string field, object value)
    {
        var type = target.GetType();
        FieldInfo info = null;
        for (; info == null && type != null; type = type.BaseType)
            info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?? type.GetField($"<{field}>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic);
        info.SetValue(target, value);
    }

    public static PresetPool BuiltinPresets()
    {
        Material Preset(string name) => new Material(Shader.Find("Standard")) { name = name };
        return new PresetPool
        {
            Name = "Builtin",
            Default = Preset("Default"),
            DoubleSided = Preset("DoubleSided"),
            Transparent = Preset("Transparent"),
            Layered2DoubleSided = Preset("Layered2"),
            Layered3DoubleSided = Preset("Layered3"),
            Layered4DoubleSided = Preset("Layered4"),
            ErrorMaterial = Preset("Error"),
            ErrorModelMaterial = Preset("ErrorModel"),
            ErrorTexture = new Texture2D(2, 2) { name = "Error" },
            DefaultNormalMap = new Texture2D(2, 2) { name = "Normal" }
        };
    }

    /// <summary>A fresh scene starts an empty world and runs its first frame; otherwise the scene is
    /// being switched to, inside a frame, and keeps the objects kept across loads.</summary>
    public static MainScene Create(bool fresh = true)
    {
        PlayerLoop.Install();
        if (fresh)
        // A new scene starts from an empty world, as loading a Unity scene does, and with no floor
        // editor of an earlier run still listening for windows, as after entering play mode.
            foreach (var root in UnityEngine.SceneManagement.SceneManager.GetRootGameObjects())
                Object.DestroyImmediate(root);
        typeof(CeramicSceneLoader).GetField(nameof(CeramicSceneLoader.WindowsLoaded), BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        var scene = new MainScene { Settings = new Settings { PresetPool = BuiltinPresets() } };
        SettingsProvider.Settings = scene.Settings;

        var cameraObject = new GameObject("Main Camera") { tag = "MainCamera" };
        scene.Camera = cameraObject.AddComponent<Camera>();
        scene.Camera.orthographic = true;
        cameraObject.transform.position = new Vector3(2, 10, 1.5f);
        cameraObject.transform.rotation = Quaternion.Euler(90, 0, 0);

        scene.Observer = new GameObject("Observer");
        new GameObject("Observer Camera").transform.SetParent(scene.Observer.transform, false);
        scene.Observer.SetActive(false);
        scene.CameraModeHandler = new GameObject("Camera Mode").AddComponent<CameraModeHandler>();
        scene.CameraModeHandler.EditCamera = scene.Camera;
        scene.CameraModeHandler.Observer = scene.Observer;

        // Picks the preset pool of the active render pipeline each frame.
        var chooser = new GameObject("Preset Pool").AddComponent<Garlarel.Core.PresetPoolChooser>();
        chooser.Builtin = scene.Settings.PresetPool;
        chooser.Universal = BuiltinPresets();
        chooser.Universal.Name = "Universal";
        chooser.HighDefenition = BuiltinPresets();
        chooser.HighDefenition.Name = "HighDefinition";

        var loaders = new GameObject("Scene Loading");
        var storage = loaders.AddComponent<CeramicObjectsStorage>();
        storage.Settings = scene.Settings;
        storage.ContourLoader = loaders.AddComponent<CeramicContourLoader>();
        storage.TextureLoader = loaders.AddComponent<TextureLoader>();
        storage.MeshLoader = loaders.AddComponent<CeramicMeshLoader>();
        storage.MeshLoader.Signature = "CMESH";
        storage.MeshLoader.Magic = new byte[] { 0xCE, 0xCA, 0xFE, 0x01 };
        loaders.AddComponent<CubemapLoader>();

        var csl = loaders.AddComponent<CeramicSceneLoader>();
        csl.Settings = scene.Settings;
        csl.SceneContainerKey = "scene";
        csl.ObjectsStorage = storage;
        csl.MeshLoader = storage.MeshLoader;
        csl.ContourLoader = storage.ContourLoader;
        csl.LightLoader = loaders.AddComponent<CeramicLightLoader>();
        csl.WindowLoader = loaders.AddComponent<CeramicWindowLoader>();
        csl.WindowLoader.ObjectsStorage = storage;
        csl.WallpaperLoader = loaders.AddComponent<CeramicWallpaperLoader>();
        csl.ObjectLoader = loaders.AddComponent<CeramicObjectLoader>();
        csl.ObjectLoader.ObjectsStorage = storage;
        csl.ObjectLoader.Settings = scene.Settings;
        csl.ObjectLoader.LightLoader = csl.LightLoader;
        csl.ReflectionLoader = loaders.AddComponent<CeramicReflectionLoader>();
        csl.ReflectionLoader.Settings = scene.Settings;
        csl.ReflectionLoader.CeramicSceneLoader = csl;
        csl.ReflectionLoader.CubmapRenderer = new GameObject("Cubemap Renderer").AddComponent<CubmapRenderer>();
        csl.ObjectLoader.ReflectionLoader = csl.ReflectionLoader;
        scene.CeramicSceneLoader = csl;

        scene.SceneLoader = loaders.AddComponent<SceneLoader>();
        scene.SceneLoader.CeramicSceneLoader = csl;
        scene.SceneLoader.ProgressNotifier = new ProgressNotifier();
        scene.LocalSceneLoader = loaders.AddComponent<LocalSceneLoader>();
        Inspect(scene.LocalSceneLoader, "_sceneLoader", scene.SceneLoader);

        // The first frame runs every Start, as entering play mode would.
        if (fresh)
            PlayerLoop.Step();
        return scene;
    }
}
