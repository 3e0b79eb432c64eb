/*
 * Moves contour vertices that sit in border boxes of a parent outline by per-side offsets. Each
 * vertex is mapped into the parent's coordinate system, shifted there, and mapped back, and the
 * new position is written in place on the window's own vertex objects.
 */
using Garlarel;
using UnityEngine;

namespace WindowsChanging
{
    public abstract class BaseWindowEdit
    {
        protected static void CheckPointOffset(ITransformedContour window, CoordinateSystem windowHolderCoord, Rect oldLeft, Rect oldUp,
            Rect oldRight, Rect oldDown, float leftOffset, float upOffset, float rightOffset, float downOffset)
        {
            CoordinateSystem contSys = window.CoordinateSystem;
            foreach (var contour in window.GetContours())
            {
                foreach (var p in contour.Vertices)
                {
                    p.Position = CalcPoint(p.Position, windowHolderCoord, contSys, oldLeft, oldUp,
                        oldRight, oldDown, leftOffset, upOffset, rightOffset, downOffset);
                }
            }

        }

        protected static Vector2 CalcPoint(Vector2 position, CoordinateSystem windowHolderCoord, CoordinateSystem contSys,
            Rect oldLeft, Rect oldUp, Rect oldRight, Rect oldDown, float leftOffset, float upOffset, float rightOffset, float downOffset)
        {
            Vector2 oldPoint = windowHolderCoord.TransformPointFromCoordSys(position, contSys);
            // Left wins over right and up wins over down, but the x and y checks are separate, so
            // a vertex in a corner box moves on both axes; for example, leftOffset -0.2 moves x
            // from 0.05 to 0.25.
            if (PointInsideRect(oldLeft, oldPoint))
            {
                oldPoint.x -= leftOffset;
            }
            else if (PointInsideRect(oldRight, oldPoint))
            {
                oldPoint.x -= rightOffset;
            }

            // This test sees the x value already shifted above, so a left or right shift can carry
            // a point into or out of the up or down box.
            if (PointInsideRect(oldUp, oldPoint))
            {
                oldPoint.y -= upOffset;
            }
            else if (PointInsideRect(oldDown, oldPoint))
            {
                oldPoint.y -= downOffset;
            }
            return contSys.TransformPointFromCoordSys(oldPoint, windowHolderCoord);
        }
        protected static bool PointInsideRect(Rect rect, Vector2 point)
        {
            // Edges count as inside on all four sides; a rect with negative width or height has
            // its left bound above its right and holds no point.
            float width_half = rect.width / 2;
            float height_half = rect.height / 2;
            float left = rect.center.x - width_half;
            float right = rect.center.x + width_half;
            float bottom = rect.center.y - height_half;
            float top = rect.center.y + height_half;
            bool inHorizontal = point.x <= right && point.x >= left;
            bool inVertical = point.y >= bottom && point.y <= top;

            return inHorizontal && inVertical;
        }
    }
}
