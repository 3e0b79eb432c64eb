/*
 * Measures how a window's outline moved: bands of the given accuracy around its left, top, right
 * and bottom extremes, and the shift of each band between an old and a new outline.
 */
using System.Collections.Generic;
using System.Linq;
using Garlarel;
using UnityEngine;
using WindowsChanging.WindowEdit.Directions;

namespace WindowsChanging.WindowEdit.Directions
{
    public enum Direction
    {
        Left,
        Up,
        Right,
        Down
    }
}

namespace WindowsChanging.WindowEdit.WindowEditUtils
{
    public static class BoundBoxCalculator
    {
        /// <summary>
        /// The points with the smallest x, largest x, smallest y and largest y.
        /// </summary>
        public static void FindBorderCoordinates(List<Contour> contours, out Vector2 x1, out Vector2 x2, out Vector2 y1, out Vector2 y2)
        {
            var points = contours.SelectMany(c => c.Vertices).Select(p => p.Position).ToList();
            x1 = points.OrderBy(p => p.x).First();
            x2 = points.OrderByDescending(p => p.x).First();
            y1 = points.OrderBy(p => p.y).First();
            y2 = points.OrderByDescending(p => p.y).First();
        }

        /// <summary>
        /// Bands 2 * accuracy high around the top and bottom, as wide as the outline plus accuracy
        /// on each side.
        /// </summary>
        public static void GetVerticalRects(Vector2 x1, Vector2 x2, Vector2 y1, Vector2 y2, float accuracy, out Rect up, out Rect down)
        {
            up = Band(Direction.Up, x1, x2, y1, y2, accuracy);
            down = Band(Direction.Down, x1, x2, y1, y2, accuracy);
        }

        public static void GetHorizontalRects(Vector2 x1, Vector2 x2, Vector2 y1, Vector2 y2, float accuracy, out Rect left, out Rect right)
        {
            left = Band(Direction.Left, x1, x2, y1, y2, accuracy);
            right = Band(Direction.Right, x1, x2, y1, y2, accuracy);
        }

        public static void FindAllBoxes(List<Contour> contours, float accuracy, out Rect left, out Rect up, out Rect right, out Rect down)
        {
            FindBorderCoordinates(contours, out var x1, out var x2, out var y1, out var y2);
            GetHorizontalRects(x1, x2, y1, y2, accuracy, out left, out right);
            GetVerticalRects(x1, x2, y1, y2, accuracy, out up, out down);
        }

        private static Rect Band(Direction direction, Vector2 x1, Vector2 x2, Vector2 y1, Vector2 y2, float accuracy)
        {
            switch (direction)
            {
                case Direction.Left:
                    return Rect.MinMaxRect(x1.x - accuracy, y1.y - accuracy, x1.x + accuracy, y2.y + accuracy);
                case Direction.Right:
                    return Rect.MinMaxRect(x2.x - accuracy, y1.y - accuracy, x2.x + accuracy, y2.y + accuracy);
                case Direction.Up:
                    return Rect.MinMaxRect(x1.x - accuracy, y2.y - accuracy, x2.x + accuracy, y2.y + accuracy);
                default:
                    return Rect.MinMaxRect(x1.x - accuracy, y1.y - accuracy, x2.x + accuracy, y1.y + accuracy);
            }
        }
    }

    public static class OffsetCalculator
    {
        /// <summary>
        /// Each offset is old minus new along the band's axis, the amount BaseWindowEdit subtracts.
        /// </summary>
        public static void CalculateOffsets(Rect oldLeft, Rect newLeft, Rect oldUp, Rect newUp, Rect oldRight, Rect newRight,
            Rect oldDown, Rect newDown, out float leftOffset, out float upOffset, out float rightOffset, out float downOffset)
        {
            leftOffset = oldLeft.center.x - newLeft.center.x;
            rightOffset = oldRight.center.x - newRight.center.x;
            upOffset = oldUp.center.y - newUp.center.y;
            downOffset = oldDown.center.y - newDown.center.y;
        }
    }
}
