/*
 * Deep copies of outlines: a contour with new point objects, a window's contours with its frame,
 * and a room contour that walks the same oriented walls with its own surface.
 */
using System.Linq;
using UnityEngine;

namespace Garlarel
{
    public static class Copier
    {
        public static Contour CopyContour(Contour contour)
        {
            var copy = new Contour { Type = contour.Type, UVType = contour.UVType };
            foreach (var p in contour.Vertices)
                copy.Vertices.Add(new PointWithUV(p.Position) { UV = p.UV });
            return copy;
        }

        public static TransformedContour CopyWindow(AbstractWindow window) =>
            new TransformedContour(new CoordinateSystem(window.CoordinateSystem.Matrix), window.GetContours().Select(CopyContour).ToList());

        public static RoomContour CopyRoomContour(RoomContour contour)
        {
            var copy = new RoomContour { Clockwise = contour.Clockwise, Parent = contour.Parent };
            copy.Walls.AddRange(contour.Walls.Select(w => new OrientedWall(w.Source, w.Codirectional)));
            return copy;
        }
    }

    public static class ContourUtils
    {
        /// <summary>
        /// A closed rectangle of the given size with its lower left corner at position.
        /// </summary>
        public static Contour CreateRectangle(Vector2 size, Vector2 position, ContourType type, UVType uvType, bool counterClockwise)
        {
            var contour = new Contour { Type = type, UVType = uvType };
            var corners = new[]
            {
                position, position + new Vector2(size.x, 0), position + size, position + new Vector2(0, size.y)
            };
            if (!counterClockwise)
                corners = corners.Reverse().ToArray();
            foreach (var c in corners)
                contour.Vertices.Add(new PointWithUV(c));
            return contour;
        }
    }
}
