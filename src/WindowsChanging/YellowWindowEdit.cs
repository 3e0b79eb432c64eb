/*
 * Refits the yellow windows of a green window after the green outline changes. Yellow windows are
 * sorted bottom to top by world y, and each has its rectangle stretched sideways to the new green
 * width, measured in its own coordinate system. Only the bottom and top ones can also change
 * height: their lower or upper edge snaps to the new green edge if it touched the old one.
 */
using System.Collections.Generic;
using System.Linq;
using Garlarel;
using UnityEngine;
using WindowsChanging.WindowEdit.WindowEditUtils;
using WindowsChanging.WindowEdit.Directions;
using UnityEngine.Assertions;

namespace WindowsChanging
{
    public class YellowWindowEdit : BaseWindowEdit
    {
        /// <summary>
        /// Изменяет координаты желтых окон по изменению полигона зелёного окна
        /// </summary>
        /// <param name="greenWindow">Изменённое зелёное окно</param>
        /// <param name="oldGreenWindow">Не изменённое окно</param>
        public static void Change(GreenWindow greenWindow, ITransformedContour oldGreenWindow)
        {
            // With no yellow windows, nothing is touched, not even the bounds search.
            int count = greenWindow.YellowWindowCount;
            if (count == 0)
            {
                return;
            }
            int filled = 0;
            // The array holds exactly YellowWindowCount entries, filled in the order
            // GetYellowWindows yields them.
            YellowWindow[] yellowWindows = new YellowWindow[count];
            foreach (var yellowWindow in greenWindow.GetYellowWindows())
            {
                yellowWindows[filled] = yellowWindow;
                filled++;
            }

            var greenCoord = greenWindow.CoordinateSystem;
            List<Garlarel.Contour> contours = greenWindow.GetContours();
            YellowWindow[] orderedYellowWindows = yellowWindows.OrderBy(x => x.transform.position.y).ToArray();

            for (int i=0;i<count;i++)
            {
                CoordinateSystem yellowCoord = orderedYellowWindows[i].CoordinateSystem;
                // Bounds are found again for each yellow window, because each one has its own
                // coordinate system.
                FindBorders(contours, greenCoord, yellowCoord, out float minX, out float maxX, out float minY, out float maxY);
                List<Garlarel.Contour> yellowContours = orderedYellowWindows[i].GetContours();
                // The first contour needs at least four vertices: the two with the smallest x take
                // minX and the two with the largest x take maxX. For example, x values -0.8, -0.8,
                // 0.8, 0.8 with green bounds -1 to 1 become -1, -1, 1, 1.
                IPointWithUV[] sortedByX = yellowContours[0].Vertices.OrderBy(x => x.Position.x).ToArray();
                sortedByX[0].Position = new Vector2(minX, sortedByX[0].Position.y);
                sortedByX[1].Position = new Vector2(minX, sortedByX[1].Position.y);
                sortedByX[2].Position = new Vector2(maxX, sortedByX[2].Position.y);
                sortedByX[3].Position = new Vector2(maxX, sortedByX[3].Position.y);

                // A single yellow window is both first and last, so both of its horizontal edges
                // may snap.
                bool isFirst = i == 0;
                bool isLast = i == count - 1;

                if (isFirst || isLast)
                {
                    BoundBoxCalculator.FindBorderCoordinates(oldGreenWindow.GetContours(), out Vector2 oldx1, out Vector2 oldx2, out Vector2 oldy1, out Vector2 oldy2);
                    BoundBoxCalculator.GetVerticalRects(oldx1, oldx2, oldy1, oldy2, 0.1f, out Rect up, out Rect down);
                    // This sort runs after the x change, on the same vertex objects, so it edits
                    // the updated positions.
                    IPointWithUV[] sortedByY = yellowContours[0].Vertices.OrderBy(x => x.Position.y).ToArray();
                    if (isFirst)
                    {
                        Vector2 oldPoint1 = oldGreenWindow.CoordinateSystem.TransformPointFromCoordSys(sortedByY[0].Position, yellowCoord);
                        // The lowest vertex is mapped into the old green system and tested against
                        // the bottom band; if it lay there, both lowest vertices move to minY, the
                        // new green bottom.
                        if (PointInsideRect(down, oldPoint1))
                        {
                            sortedByY[0].Position = new Vector2(sortedByY[0].Position.x, minY);
                            sortedByY[1].Position = new Vector2(sortedByY[1].Position.x, minY);
                        }
                    }
                    if (isLast)
                    {
                        // For the top window, the third-lowest vertex, which is the lower of the
                        // top pair, is tested against the top band; on a hit, both top vertices
                        // move to maxY.
                        Vector2 oldPoint2 = oldGreenWindow.CoordinateSystem.TransformPointFromCoordSys(sortedByY[2].Position, yellowCoord);
                        if (PointInsideRect(up, oldPoint2))
                        {
                            sortedByY[2].Position = new Vector2(sortedByY[2].Position.x, maxY);
                            sortedByY[3].Position = new Vector2(sortedByY[3].Position.x, maxY);
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Returns the axis-aligned bounds of every green vertex in the yellow system, seeded from
        /// the first vertex, so the first contour must hold a vertex. With matching systems, points
        /// (0,0) and (2,3) give 0 to 2 in x and 0 to 3 in y.
        /// </summary>
        private static void FindBorders(List<Garlarel.Contour> contours, CoordinateSystem greenCoord, CoordinateSystem yellowCoord, out float minX, out float maxX, out float minY, out float maxY)
        {
            Vector3 firstGreenPoint = contours[0].Vertices[0].Position;
            Vector3 firstYellowPoint = yellowCoord.TransformPointFromCoordSys(firstGreenPoint, greenCoord);

            minX = firstYellowPoint.x;
            minY = firstYellowPoint.y;
            maxX = minX;
            maxY = minY;
            foreach (var contour in contours)
            {
                foreach (var point in contour.Vertices)
                {
                    Vector3 greenPoint = point.Position;
                    Vector3 yellowPoint = yellowCoord.TransformPointFromCoordSys(greenPoint, greenCoord);  // В системе желтого корректируем
                    if (yellowPoint.x < minX)
                    {
                        minX = yellowPoint.x;
                    }
                    if (yellowPoint.x > maxX)
                    {
                        maxX = yellowPoint.x;
                    }
                    if (yellowPoint.y < minY)
                    {
                        minY = yellowPoint.y;
                    }
                    if (yellowPoint.y > maxY)
                    {
                        maxY = yellowPoint.y;
                    }
                }
            }
        }
    }
}
