/*
 * Points for a grid of lights over a surface: Density points per metre along each side of the
 * surface's outline bounds, placed in the middle of their cells and moved into world space.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Lighting
{
    public static class LightDensityField
    {
        public static float Density = 0.5f;
    }

    public static class GridCreator
    {
        public static Vector3[] CreateGrid(Surface surface, float densityX, float densityY)
        {
            var points = surface.Polygon?.Contours.SelectMany(c => c.Vertices).Select(p => p.Position).ToList();
            if (points == null || points.Count == 0 || surface.CoordinateSystem == null)
                return new Vector3[0];
            float minX = points.Min(p => p.x), maxX = points.Max(p => p.x), minY = points.Min(p => p.y), maxY = points.Max(p => p.y);
            var countX = Mathf.Max(1, Mathf.RoundToInt((maxX - minX) * densityX));
            var countY = Mathf.Max(1, Mathf.RoundToInt((maxY - minY) * densityY));
            var result = new List<Vector3>();
            for (int i = 0; i < countX; i++)
                for (int j = 0; j < countY; j++)
                    result.Add(surface.CoordinateSystem.TransformPoint(new Vector2(
                        minX + (i + 0.5f) * (maxX - minX) / countX, minY + (j + 0.5f) * (maxY - minY) / countY)));
            return result.ToArray();
        }
    }
}
