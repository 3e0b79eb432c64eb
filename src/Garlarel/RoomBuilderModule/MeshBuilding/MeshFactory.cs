/*
 * Builds the meshes of the plan's parts, each on its own GameObject that is made on first use and
 * reused afterwards: a wall's floor outline (Wall2D), the wall raised to WallHeight (Wall3D), a
 * face's polygon placed by its coordinate system (Surface), a room's floor or ceiling (RoomContour)
 * and a corner marker (Corner).
 */
using System.Collections.Generic;
using System.Linq;
using Garlarel;
using Garlarel.RoomBuilderModule.MeshBuilding.Tools;
using Garlarel.Utils;
using UnityEngine;

namespace MeshBuilding.MeshFactory
{
    /// <summary>
    /// Helpers shared by every builder below: they make or reuse the holder object, give one mesh
    /// to both the filter and the collider, and turn top-view points into flat meshes.
    /// </summary>
    internal static class MeshHolder
    {
        /// <summary>
        /// Returns the given filter unchanged when it exists, so the name is used only when the
        /// object is first made. Callers store the result back on their owner, which is what makes
        /// later calls reuse the object. A destroyed filter compares equal to null under Unity's
        /// equality, so a new object is made for it.
        /// </summary>
        public static MeshFilter Ensure(MeshFilter filter, string name)
        {
            if (filter != null)
                return filter;
            var go = new GameObject(name);
            go.AddComponent<MeshRenderer>();
            return go.AddComponent<MeshFilter>();
        }

        public static Mesh Set(MeshFilter filter, Mesh mesh)
        {
            filter.sharedMesh = mesh;
            // The collider is added on the first Set and reused afterwards. It gets the same mesh
            // as the filter, so clicks hit the shape that is drawn.
            var collider = filter.GetComponent<MeshCollider>() ?? filter.gameObject.AddComponent<MeshCollider>();
            collider.sharedMesh = mesh;
            return mesh;
        }

        /// <summary>
        /// Maps 2D (x, y) outlines onto the floor plane (x, 0, y).
        /// </summary>
        public static readonly CoordinateSystem Ground = new CoordinateSystem(new Matrix4x4(
            new Vector4(1, 0, 0, 0), new Vector4(0, 0, 1, 0), new Vector4(0, 1, 0, 0), new Vector4(0, 0, 0, 1)));

        /// <summary>
        /// Drops y and keeps (x, z) as the 2D point, so (1, 5, 2) becomes (1, 2). The UVs start
        /// equal to those positions. The result is a polygon with one contour.
        /// </summary>
        public static Polygon Outline(IEnumerable<Vector3> points)
        {
            var contour = new Contour();
            foreach (var p in points)
                contour.Vertices.Add(new PointWithUV(new Vector2(p.x, p.z)));
            return new Polygon(new List<Contour> { contour });
        }

        /// <summary>
        /// Triangulate returns points as (x, y, 0); they are lifted to (x, height, y) on the floor
        /// plane.
        /// </summary>
        public static Mesh Flat(Polygon polygon, float height, bool flip)
        {
            var mesh = polygon.Triangulate();
            mesh.vertices = mesh.vertices.Select(v => new Vector3(v.x, height, v.y)).ToArray();
            // Reversing the whole index array reverses each triangle's winding: (a, b, c, d, e, f)
            // becomes (f, e, d), (c, b, a). The faces therefore turn the other way, which ceilings
            // use.
            if (flip)
                mesh.triangles = mesh.triangles.Reverse().ToArray();
            // Needed because the normals from Triangulate were computed for the z = 0 layout,
            // before the vertices were moved.
            mesh.RecalculateNormals();
            return mesh;
        }
    }

    public static class Wall2D
    {
        public static void UpdateMesh(Wall wall, out Mesh mesh)
        {
            // The floor points are regenerated on every call, so the outline follows moved corners
            // and changed thickness.
            wall.WallPoints.FloorPoints = WallTest.WallPointsGenerator.GeneratePoints(wall);
            wall.Mesh = MeshHolder.Ensure(wall.Mesh, "Wall");
            mesh = MeshHolder.Set(wall.Mesh, MeshHolder.Flat(MeshHolder.Outline(wall.WallPoints.FloorPoints), 0, false));
            // Set has just made sure a collider exists, so this lookup finds it.
            wall.MeshCollider = wall.Mesh.GetComponent<MeshCollider>();
        }
    }

    public static class Wall3D
    {
        /// <summary>
        /// A static value shared by all walls; the extruded sides and the top cap both use it, so
        /// they meet.
        /// </summary>
        public static float WallHeight = 2.7f;

        public static void UpdateMesh(Wall wall, out Mesh mesh)
        {
            wall.WallPoints.FloorPoints = WallTest.WallPointsGenerator.GeneratePoints(wall);
            var outline = MeshHolder.Outline(wall.WallPoints.FloorPoints);
            PolygonExtruder.Extrude(outline, MeshHolder.Ground, WallHeight, Vector3.up, out var sides, out var sideTriangles);
            var top = MeshHolder.Flat(outline, WallHeight, false);
            // The top cap's indices are shifted because its vertices are appended after the side
            // vertices (see the next line). With 8 side vertices, cap index 0 becomes 8.
            var triangles = sideTriangles.Concat(top.triangles.Select(i => i + sides.Length)).ToArray();
            mesh = new Mesh { name = "Wall3D" };
            mesh.vertices = sides.Concat(top.vertices).ToArray();
            mesh.triangles = triangles;
            mesh.RecalculateNormals();
            wall.Mesh = MeshHolder.Ensure(wall.Mesh, "Wall");
            MeshHolder.Set(wall.Mesh, mesh);
            wall.MeshCollider = wall.Mesh.GetComponent<MeshCollider>();
        }
    }

    public static class Surface
    {
        /// <summary>
        /// The object sits at the origin of the face's frame and the mesh keeps the polygon's own
        /// 2D coordinates, so windows can be placed in the same frame.
        /// </summary>
        public static void UpdateMesh(global::Surface surface, out Mesh mesh)
        {
            // The mesh is null and the object is left as it was while the face has no polygon or
            // no frame.
            mesh = null;
            if (surface.Polygon == null || surface.CoordinateSystem == null)
                return;
            surface.Mesh = MeshHolder.Ensure(surface.Mesh, "Surface " + surface.Ids.scene_guid);
            surface.Mesh.transform.SetFromMatrix(surface.CoordinateSystem.Matrix);
            mesh = MeshHolder.Set(surface.Mesh, surface.Polygon.Triangulate());
            // The material is set again on every update, so a changed surface material shows on
            // the next rebuild.
            surface.Mesh.GetComponent<MeshRenderer>().sharedMaterial = surface.Material;
            surface.MeshCollider = surface.Mesh.GetComponent<MeshCollider>();
        }
    }

    public static class RoomContour
    {
        /// <summary>
        /// Both fields are static and read by every call, so the caller sets them before building
        /// each floor or ceiling.
        /// </summary>
        public static bool IsCeiling;
        public static float AddHeight;

        public static void UpdateMesh(global::RoomContour contour, out Mesh mesh)
        {
            // The outline uses each oriented wall's StartPoint, in contour order.
            var polygon = MeshHolder.Outline(contour.Walls.Select(w => w.StartPoint));
            var surface = contour.Surface;
            surface.Polygon = polygon;
            // Matrix4x4 is a struct, so this edits a copy; Ground keeps its origin. With AddHeight
            // 2.7 the frame's origin becomes (0, 2.7, 0), matching the height of the mesh built
            // below.
            var frame = MeshHolder.Ground.Matrix;
            frame.SetColumn(3, new Vector4(0, AddHeight, 0, 1));
            surface.CoordinateSystem = new CoordinateSystem(frame);
            surface.Mesh = MeshHolder.Ensure(surface.Mesh, IsCeiling ? "Ceiling" : "Floor");
            // Ceilings are flipped so their faces turn the opposite way to floors at the same
            // outline.
            mesh = MeshHolder.Set(surface.Mesh, MeshHolder.Flat(polygon, AddHeight, IsCeiling));
            surface.Mesh.GetComponent<MeshRenderer>().sharedMaterial = surface.Material;
            surface.MeshCollider = surface.Mesh.GetComponent<MeshCollider>();
        }
    }

    public static class Corner
    {
        /// <summary>
        /// Half the side: the marker is a 0.2 by 0.2 square.
        /// </summary>
        public const float Size = 0.1f;

        public static void UpdateMesh(WallCorner corner, out Mesh mesh)
        {
            var p = corner.Position;
            // The square's offsets are added to the corner position. Outline drops y and Flat puts
            // it back at p.y. For p = (1, 0.5, 2) the square spans (0.9, 1.9) to (1.1, 2.1) at
            // height 0.5.
            var square = new[] { new Vector3(-Size, 0, -Size), new Vector3(Size, 0, -Size), new Vector3(Size, 0, Size), new Vector3(-Size, 0, Size) }
                .Select(v => v + p);
            corner.Mesh = MeshHolder.Ensure(corner.Mesh, "Corner");
            mesh = MeshHolder.Set(corner.Mesh, MeshHolder.Flat(MeshHolder.Outline(square), p.y, false));
        }
    }
}

namespace MeshBuilding.Tools
{
    /// <summary>
    /// A face's polygon together with the outlines of the faces registered as its holes, moved
    /// into the face's frame.
    /// </summary>
    public static class SurfaceWithHoles
    {
        /// <summary>
        /// The face's own contours are copied, so adding hole contours leaves surface.Polygon
        /// unchanged.
        /// </summary>
        public static Polygon Get(global::Surface surface)
        {
            var polygon = new Polygon(surface.Polygon.Contours.Select(Copier.CopyContour).ToList());
            // A face without a scene guid gets no holes.
            if (surface.Ids.scene_guid != null && GuidDictionary.SurfacesHoles.TryGetValue(surface.Ids.scene_guid, out var holes))
                foreach (var hole in holes)
                    foreach (var contour in hole.Polygon.Contours)
                    {
                        var copy = Copier.CopyContour(contour);
                        foreach (var p in copy.Vertices)
                            p.Position = surface.CoordinateSystem.TransformPointFromCoordSys(p.Position, hole.CoordinateSystem);
                        polygon.Contours.Add(copy);
                    }
            return polygon;
        }
    }
}
