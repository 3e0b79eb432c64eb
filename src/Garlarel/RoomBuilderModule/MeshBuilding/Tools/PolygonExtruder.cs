/*
 * Builds side walls for a polygon by sweeping each contour edge a given depth along a direction.
 * Each edge becomes its own quad of four vertices, and no cap faces are made.
 */
using System.Collections.Generic;
using Garlarel.RoomBuilderModule.PlaneCuttingModule;
using UnityEngine;

namespace Garlarel.RoomBuilderModule.MeshBuilding.Tools
{
    public static class PolygonExtruder
    {
        public static void Extrude(Polygon polygon, CoordinateSystem corSys, float depth, Vector3 direction,
                                   out Vector3[] vertices, out int[] triangles)
        {
            var verticesList  = new List<Vector3>();
            var trianglesList = new List<int>();

            foreach (var contour in polygon.Contours)
            for (var i = 0; i < contour.Vertices.Count; i++)
            {
                var basePoint1 = corSys.TransformPoint(contour.Vertices[i].Position);
                // The modulo wraps the last vertex to the first, so closed contours get their
                // closing edge; a 3-vertex contour gives 3 quads, 12 vertices and 18 indices.
                var nextIndex  = (i + 1) % contour.Vertices.Count;
                var basePoint2 = corSys.TransformPoint(contour.Vertices[nextIndex].Position);

                // The direction is normalized, so only depth sets the distance; a negative depth
                // sweeps the other way.
                var polPoint1 = basePoint1 + direction.normalized * depth;
                var polPoint2 = basePoint2 + direction.normalized * depth;

                // The indices point at the four vertices added just below: 0 and 1 are the base
                // edge and 2 and 3 the swept edge. Triangles (0,2,3) and (0,3,1) cover the quad,
                // and which side faces out follows the contour's vertex order.
                var offset = verticesList.Count;
                trianglesList.Add(offset);
                trianglesList.Add(offset + 2);
                trianglesList.Add(offset + 3);
                trianglesList.Add(offset);
                trianglesList.Add(offset + 3);
                trianglesList.Add(offset + 1);
                verticesList.Add(basePoint1);
                verticesList.Add(basePoint2);
                verticesList.Add(polPoint1);
                verticesList.Add(polPoint2);
            }

            vertices  = verticesList.ToArray();
            triangles = trianglesList.ToArray();
        }
    }
}
