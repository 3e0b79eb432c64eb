/*
 * Flat outlines in a surface's own 2D space: a point with its texture coordinate, a contour of such
 * points, and a polygon made of contours, where contours nested an odd number of times are holes.
 * Triangulate turns the polygon into a mesh in the same 2D space (z = 0).
 */
using System.Collections.Generic;
using System.Linq;
using Garlarel.RoomBuilderModule.PlaneCuttingModule;
using UnityEngine;

namespace Garlarel
{
    /// <summary>
    /// A point of an outline in its plane's 2D space, with its texture coordinate.
    /// </summary>
    public interface IPointWithUV
    {
        Vector2 Position { get; set; }
        Vector2 UV { get; set; }
    }

    public class PointWithUV : IPointWithUV
    {
        public Vector2 Position { get; set; }
        public Vector2 UV { get; set; }

        /// <summary>
        /// The UV starts equal to the position, so texture coordinates follow plane units until UV
        /// is set.
        /// </summary>
        public PointWithUV(Vector2 position)
        {
            Position = position;
            UV = position;
        }
    }

    public enum ContourType { Lines }

    public enum UVType { Tile }

    public class Contour
    {
        /// <summary>
        /// The list order defines the outline; the last point joins the first without being
        /// repeated.
        /// </summary>
        public List<IPointWithUV> Vertices = new List<IPointWithUV>();
        public ContourType Type;
        public UVType UVType;

        /// <summary>
        /// Shoelace formula: positive for counter-clockwise points.
        /// </summary>
        public float SignedArea()
        {
            float area = 0;
            for (int i = 0; i < Vertices.Count; i++)
            {
                var a = Vertices[i].Position;
                // The modulo joins the last point back to the first. For the square (0,0), (1,0),
                // (1,1), (0,1) the terms are 0, 1, 1, 0, so the area is 2 / 2 = 1.
                var b = Vertices[(i + 1) % Vertices.Count].Position;
                area += a.x * b.y - b.x * a.y;
            }
            return area / 2;
        }
    }

    public class Polygon
    {
        public List<Contour> Contours;

        public Polygon()
        {
            Contours = new List<Contour>();
        }

        public Polygon(List<Contour> contours)
        {
            Contours = contours;
        }

        public Mesh Triangulate()
        {
            var vertices = new List<Vector3>();
            var uvs = new List<Vector2>();
            var triangles = new List<int>();
            // Contours with fewer than 3 points are left out before depths are taken, so they
            // neither get triangles nor count as containers.
            var contours = Contours.Where(c => c.Vertices.Count >= 3).ToList();
            // Even depth means a filled region: 0 is outermost, and 2 is an island inside a hole.
            foreach (var outer in contours.Where(c => Depth(c, contours) % 2 == 0))
            {
                // A region's holes are the contours one level deeper whose vertex centroid lies
                // inside it.
                var holes = contours.Where(h => h != outer && Depth(h, contours) == Depth(outer, contours) + 1 && Triangulator.Inside(h, outer)).ToList();
                var points = Triangulator.Merge(outer, holes);
                // Each triangle gets three vertices of its own, none shared, so the mesh has three
                // vertices per triangle. The 2D positions become (x, y, 0).
                foreach (var (a, b, c) in Triangulator.EarClip(points.Select(p => p.Position).ToList()))
                {
                    foreach (var i in new[] { a, b, c })
                    {
                        triangles.Add(vertices.Count);
                        vertices.Add(points[i].Position);
                        uvs.Add(points[i].UV);
                    }
                }
            }

            var mesh = new Mesh { name = "Polygon" };
            mesh.vertices = vertices.ToArray();
            mesh.uv = uvs.ToArray();
            mesh.triangles = triangles.ToArray();
            mesh.RecalculateNormals();
            return mesh;
        }

        /// <summary>
        /// Counts the other contours that contain this contour's vertex centroid.
        /// </summary>
        private static int Depth(Contour contour, List<Contour> all) => all.Count(other => other != contour && Triangulator.Inside(contour, other));
    }
}
