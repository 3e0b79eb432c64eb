/*
 * Builds an offset copy of a closed 2D contour. Its vertices are lifted into the XZ plane as wall
 * corners, each corner is joined to the next by a wall carrying the offset on both sides, and one
 * start point is read back per wall. The result is a new contour with the source's Type and as
 * many vertices as the source; an empty contour gives an empty one.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Assertions;
using Garlarel;
using UnityEngine;
using WallTest;

namespace WindowsChanging
{
    /// <summary>
    /// Класс для построения контура на заданном расстоянии от существующего
    /// </summary>
    public static class EquidistantBuilder
    {
        /// <summary>
        /// Строит эквиидистантный контур
        /// </summary>
        /// <param name="contour">Исходный контур</param>
        /// <param name="offset">Величина отступа. Положительное число - внутренний контур, отрицательное - внешний</param>
        public static Garlarel.Contour BuildInnerContour(Garlarel.Contour contour, float offset)
        {
            var wallCorners = new List<WallCorner>();

            foreach (var p in contour.Vertices)
            {
                AddPoint(ref wallCorners, p);
            }

            var edgeList = new List<Wall>();

            foreach (var corner1 in wallCorners)
            {
                // The modulo closes the loop: the last corner joins the first, and a one-vertex
                // contour gets a wall from its corner to itself.
                var corner2 = wallCorners[(wallCorners.IndexOf(corner1) + 1) % wallCorners.Count];

                var wall = new Wall(corner1, corner2, offset, offset);

                corner1.AddWall(wall);
                corner2.AddWall(wall);

                edgeList.Add(wall);
            }

            var bounds = new List<Vector2>();
            foreach (var edge in edgeList)
            {
                if (edge.WallPoints.FloorPoints == null)
                {
                    edge.WallPoints.FloorPoints = WallPointsGenerator.GeneratePoints(edge);
                }
                // Start's x and z are read back as the 2D x and y, reversing the lift done in
                // AddPoint.
                bounds.Add(new Vector2(edge.WallPoints.Start.x, edge.WallPoints.Start.z));
            }
            var newContour = new Contour();
            newContour.Type = contour.Type;
            foreach (var p in bounds)
            {
                newContour.Vertices.Add(new PointWithUV(p));
            }

            return newContour;
        }

        private static WallCorner AddPoint(ref List<WallCorner> corners, IPointWithUV newP)
        {
            // A 2D point (x, y) becomes (x, 0, y), so the contour's y runs along world z.
            var corner = new WallCorner(new Vector3(newP.Position.x, 0, newP.Position.y));
            corners.Add(corner);
            return corner;
        }
        
    }
}
