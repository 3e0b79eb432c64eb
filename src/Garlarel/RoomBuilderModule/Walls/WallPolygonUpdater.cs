/*
 * Rebuilds the face of an oriented wall: a frame at its start point with x along the wall, y up
 * and z across it, and a rectangle as long as the face and as high as the floor.
 */
using UnityEngine;

namespace Garlarel
{
    public static class WallPolygonUpdater
    {
        public static void UpdatePolygon(OrientedWall wall)
        {
            var start = wall.StartPoint;
            var end = wall.EndPoint;
            var along = end - start;
            along.y = 0;
            var height = wall.Source.Floor != null ? wall.Source.Floor.Height : MeshBuilding.MeshFactory.Wall3D.WallHeight;
            var x = along.normalized;
            var z = Vector3.Cross(x, Vector3.up);
            var m = Matrix4x4.identity;
            m.SetColumn(0, x);
            m.SetColumn(1, Vector3.up);
            m.SetColumn(2, z);
            m.SetColumn(3, new Vector4(start.x, start.y, start.z, 1));
            wall.Surface.CoordinateSystem = new CoordinateSystem(m);
            wall.Surface.Rotation = m.rotation;
            var rectangle = ContourUtils.CreateRectangle(new Vector2(along.magnitude, height), Vector2.zero, ContourType.Lines, UVType.Tile, true);
            wall.Surface.Polygon = new Polygon(new System.Collections.Generic.List<Contour> { rectangle });
        }
    }

    /// <summary>
    /// A room's identity for matching it with the saved plan: the MD5 of its corner positions,
    /// rounded to centimetres and sorted, so the walk's start does not matter.
    /// </summary>
    public static class RoomHashGenerator
    {
        public static string CalculateHash(RoomContour contour)
        {
            var points = new System.Collections.Generic.List<string>();
            foreach (var wall in contour.Walls)
            {
                var p = wall.Codirectional ? wall.Source.StartCorner.Position : wall.Source.EndCorner.Position;
                points.Add($"{Mathf.RoundToInt(p.x * 100)};{Mathf.RoundToInt(p.z * 100)}");
            }
            points.Sort(System.StringComparer.Ordinal);
            // The outside walk of a loop has the same corners as the room inside it, so the
            // orientation is part of the key.
            return RoomBuilderModule.Tools.MD5HashGenerator.GetMd5HashANSI(string.Join("|", points) + (contour.Clockwise ? "|cw" : ""));
        }
    }
}
