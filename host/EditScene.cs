// The host example's stand-in for the room builder's Unity scene: a top-down orthographic camera
// with CameraPan, the camera mode switch and its buttons, the drawing button with its coordinate
// fields, and helpers that draw walls and put windows on a wall face as the loaders would.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Garlarel;
using Garlarel.UI;
using UnityEngine;

public class EditScene
{
    public Camera Camera;
    public CameraModeHandler CameraModeHandler;

    public static EditScene Create()
    {
        PlayerLoop.Install();
        foreach (var root in UnityEngine.SceneManagement.SceneManager.GetRootGameObjects())
            Object.DestroyImmediate(root);
        SceneLoader.LoadedBuilding = new Building();
        FloorDisplayer.CurrFloor = 0;
        var scene = new EditScene();
        var cameraObject = new GameObject("Main Camera") { tag = "MainCamera" };
        scene.Camera = cameraObject.AddComponent<Camera>();
        scene.Camera.orthographic = true;
        scene.Camera.orthographicSize = 5;
        cameraObject.transform.position = new Vector3(0, 10, 0);
        cameraObject.transform.rotation = Quaternion.Euler(90, 0, 0);
        cameraObject.AddComponent<CameraPan>();
        scene.CameraModeHandler = new GameObject("Camera Mode").AddComponent<CameraModeHandler>();
        scene.CameraModeHandler.EditCamera = scene.Camera;
        scene.CameraModeHandler.Observer = new GameObject("Observer");
        var eyes = new GameObject("Observer Camera") { tag = "MainCamera" };
        eyes.AddComponent<Camera>();
        eyes.transform.SetParent(scene.CameraModeHandler.Observer.transform, false);
        eyes.transform.localPosition = new Vector3(0, 1.7f, 0);
        scene.CameraModeHandler.Observer.SetActive(false);
        // The ground the camera pans over.
        var ground = new GameObject("Ground").AddComponent<BoxCollider>();
        ground.size = new Vector3(100, 0.01f, 100);
        PlayerLoop.Step();
        return scene;
    }

    /// <summary>Draws a closed chain of walls through the points with the floors builder.</summary>
    public static Floor DrawWalls(params Vector3[] points)
    {
        var builder = SceneLoader.LoadedBuilding.FloorsBuilder;
        builder.StartBuilding();
        foreach (var p in points.Append(points[0]))
            builder.SetPoint(p);
        builder.StopBuilding();
        return builder.CurrentFloor;
    }

    public static OrientedWall InnerFace(Floor floor, Wall wall) =>
        floor.Rooms.Where(r => !r.Ground.Clockwise).SelectMany(r => r.Ground.Walls).First(w => w.Source == wall);

    /// <summary>A window on a face, placed in the face's frame like the window loader places it.</summary>
    public static T Window<T>(BlackWindowHolder face, Transform parent, float x0, float y0, float x1, float y1) where T : AbstractWindow
    {
        var go = new GameObject(typeof(T).Name);
        go.AddComponent<MeshFilter>();
        go.AddComponent<MeshRenderer>();
        var window = go.AddComponent<T>();
        window.Collider = go.AddComponent<MeshCollider>();
        window.Polygon = new Polygon(new List<Contour> { ContourUtils.CreateRectangle(new Vector2(x1 - x0, y1 - y0), new Vector2(x0, y0), ContourType.Lines, UVType.Tile, true) });
        go.transform.SetParent(parent, false);
        window.Init();
        return window;
    }

    public static string Points(AbstractWindow window) =>
        string.Join(" ", window.GetContours().SelectMany(c => c.Vertices).Select(p =>
            $"({p.Position.x.ToString("0.00", CultureInfo.InvariantCulture)}, {p.Position.y.ToString("0.00", CultureInfo.InvariantCulture)})"));

    public static string Walls(Floor floor) =>
        string.Join("\n", floor.Walls.Select(w =>
        {
            var d = w.EndCorner.Position - w.StartCorner.Position;
            var angle = Mathf.Atan2(d.z, d.x) * Mathf.Rad2Deg;
            return $"Wall {Report.V(w.StartCorner.Position)} -> {Report.V(w.EndCorner.Position)} length {Report.F(d.magnitude)} angle {Report.F(angle)}";
        }));
}
