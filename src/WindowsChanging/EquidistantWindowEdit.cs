/*
 * Replaces a window's contours with equidistant copies of a polygon's contours. Each copy is given
 * a consistent winding and moved from the polygon's coordinate system into the window's local
 * space. The surface overload builds that polygon, holes included, from the surface and centres it
 * on the surface's mesh object.
 */
using System.Linq;
using UnityEngine;
using Garlarel;
using MeshBuilding.Tools;
using Polygon = Garlarel.Polygon;

namespace WindowsChanging
{
    /// <summary>
    /// Класс предоставляющий возможность изменения полигона окна, полигона стены.
    /// </summary>
    public class EquidistantWindowEdit : BaseWindowEdit
    {
        #region Сommon functions
        public static void Change(CoordinateSystem coord, Garlarel.Polygon polygon, GameObject gameObject, float seam, AbstractWindow window)
        {
            coord.SetCenter(gameObject.transform.position);
            // Old contours are dropped, leaving exactly one new contour per source contour.
            window.Polygon.Contours.Clear();
            foreach (var contour in polygon.Contours)
            {
                var innerContour = EquidistantBuilder.BuildInnerContour(contour, seam);

                // The cross product of the first two vertices points along z and gives their turn
                // around the origin: (1,0) followed by (0,1) gives (0,0,1). A negative dot with
                // the system's transformed up reverses the contour. At least two vertices are
                // needed.
                var pointsNormal = Vector3.Cross(innerContour.Vertices[0].Position,
                    innerContour.Vertices[1].Position);
                var rotatedNormal = coord.TransformVector(Vector3.up);
                var dot = Vector3.Dot(pointsNormal, rotatedNormal);
                if (dot<0)
                {
                    innerContour.Vertices.Reverse();
                }

                var count = innerContour.Vertices.Count;
                
                for (int i = 0; i < count; i++)
                {
                    var contourPoint = innerContour.Vertices[i].Position;
                    var worldPoint = coord.TransformPoint(contourPoint);
                    // Each vertex goes from the coordinate system to world space and then into the
                    // window's local space, with z dropped.
                    innerContour.Vertices[i].Position = window.transform.InverseTransformPoint(worldPoint);
                }

                window.Polygon.Contours.Add(innerContour);
            }
        }

        public static void Change(Surface surface, float seam, AbstractWindow window)
        {
            var surfaceWithHoles = SurfaceWithHoles.Get(surface);
            Change(surface.CoordinateSystem, surfaceWithHoles, surface.Mesh.gameObject, seam, window);
        }

        #endregion
    }
}
