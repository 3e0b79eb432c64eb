// Prints what the host example built: the GameObject tree with meshes, materials and lights, and
// the rooms of the loaded or drawn building.
using System.Globalization;
using System.IO;
using System.Linq;
using Garlarel;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Report
{
    /// <summary>
    /// Two decimals with the invariant culture, so the dot is the decimal mark on every locale; for
    /// example, 2.5f prints "2.50".
    /// </summary>
    public static string F(float v) => v.ToString("0.00", CultureInfo.InvariantCulture);
    public static string V(Vector3 v) => $"({F(v.x)}, {F(v.y)}, {F(v.z)})";

    /// <summary>
    /// With no root given, each object from SceneManager.GetRootGameObjects is printed with its
    /// subtree; otherwise only the given object's subtree is printed.
    /// </summary>
    public static void Hierarchy(TextWriter output, GameObject root = null)
    {
        foreach (var go in root == null ? SceneManager.GetRootGameObjects() : new[] { root })
            Node(output, go, 0);
    }

    private static void Node(TextWriter output, GameObject go, int depth)
    {
        // Transform is skipped because the position is already printed, and Describe's null for
        // MeshCollider is filtered out here.
        var parts = go.GetComponents<Component>().Where(c => !(c is Transform)).Select(Describe).Where(d => d != null);
        // Indents two spaces per depth; "(inactive)" follows activeSelf, so a child of an inactive
        // parent is printed without it. The position is the world position.
        output.WriteLine($"{new string(' ', depth * 2)}{go.name}{(go.activeSelf ? "" : " (inactive)")} {V(go.transform.position)} [{string.Join(", ", parts)}]");
        foreach (Transform child in go.transform)
            Node(output, child.gameObject, depth + 1);
    }

    /// <summary>
    /// A missing mesh counts as 0 vertices, a missing material prints "none", and a disabled light
    /// gets " off".
    /// </summary>
    private static string Describe(Component c) => c switch
    {
        MeshFilter f => $"mesh {f.sharedMesh?.vertexCount ?? 0} vertices",
        MeshRenderer r => $"material {r.sharedMaterial?.name ?? "none"}",
        Light l => $"{l.type} light {F(l.intensity)}{(l.enabled ? "" : " off")}",
        MeshCollider => null,
        _ => c.GetType().Name
    };

    public static void Rooms(TextWriter output, Building building)
    {
        foreach (var (floor, i) in building.Floors.Select((f, i) => (f, i)))
        {
            output.WriteLine($"Floor {i}: {floor.Walls.Count} walls, height {F(floor.Height)}");
            foreach (var room in floor.Rooms)
            {
                var ground = room.Ground;
                // A clockwise ground contour is printed as an Outline, any other as a Room; the
                // parent is only reported as set or none.
                output.WriteLine($"  {(ground.Clockwise ? "Outline" : "Room")} floor {ground.Surface.Ids.scene_guid}, ceiling {room.Ceiling.Surface.Ids.scene_guid}, parent {(ground.Parent == null ? "none" : "set")}, {ground.ChildContours.Count} inside");
                // One corner per wall, taken from each wall's start point in wall order.
                output.WriteLine("    " + string.Join(" ", ground.Walls.Select(w => V(w.StartPoint))));
            }
        }
    }
}
