/*
 * Shifts a child window's vertices by how each side of its parent outline moved. Boxes around the
 * left, top, right and bottom sides of the old and new outlines are found with the given accuracy.
 * These are turned into one offset per side and applied to child vertices that lie inside the old
 * boxes.
 */
using Garlarel;
using UnityEngine;
using WindowsChanging.WindowEdit.WindowEditUtils;
using UnityEngine.Assertions;

namespace WindowsChanging
{
    public class BoundsWindowEdit : BaseWindowEdit
    {
        public static void Change(ITransformedContour oldWindow, ITransformedContour newWindow, ITransformedContour childWindow, float accuracy)
        {
            // Vertices are tested and shifted in the new window's coordinate system.
            var newCoord = newWindow.CoordinateSystem;
            BoundBoxCalculator.FindAllBoxes(oldWindow.GetContours(), accuracy, out Rect oldLeft, out Rect oldUp, out Rect oldRight, out Rect oldDown);
            BoundBoxCalculator.FindAllBoxes(newWindow.GetContours(), accuracy, out Rect newLeft, out Rect newUp, out Rect newRight, out Rect newDown);

            OffsetCalculator.CalculateOffsets(oldLeft, newLeft, oldUp, newUp, oldRight, newRight, oldDown, newDown, out float leftOffset, out float upOffset, out float rightOffset, out float downOffset);
            CheckPointOffset(childWindow, newCoord, oldLeft, oldUp, oldRight, oldDown, leftOffset, upOffset, rightOffset, downOffset);

        }
    }

}
