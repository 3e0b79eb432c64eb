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
            int YWcount = 0;
            // The array holds exactly YellowWindowCount entries, filled in the order
            // GetYellowWindows yields them.
            YellowWindow[] YW_array = new YellowWindow[count];
            foreach (var yellowWindow in greenWindow.GetYellowWindows())
            {
                YW_array[YWcount] = yellowWindow;
                YWcount++;
            }

            var C1 = greenWindow.CoordinateSystem;
            List<Garlarel.Contour> contours = greenWindow.GetContours();
            YellowWindow[] YW_array_ordered = YW_array.OrderBy(x => x.transform.position.y).ToArray();

            for (int i=0;i<count;i++)
            {
                CoordinateSystem C2 = YW_array_ordered[i].CoordinateSystem;
                // Bounds are found again for each yellow window, because each one has its own
                // coordinate system.
                FindBorders(contours, C1, C2, out float X1, out float X2, out float Y1, out float Y2);
                List<Garlarel.Contour> YW_contours = YW_array_ordered[i].GetContours();
                // The first contour needs at least four vertices: the two with the smallest x take
                // X1 and the two with the largest x take X2. For example, x values -0.8, -0.8,
                // 0.8, 0.8 with green bounds -1 to 1 become -1, -1, 1, 1.
                IPointWithUV[] YW_contSorted = YW_contours[0].Vertices.OrderBy(x => x.Position.x).ToArray();
                YW_contSorted[0].Position = new Vector2(X1, YW_contSorted[0].Position.y);
                YW_contSorted[1].Position = new Vector2(X1, YW_contSorted[1].Position.y);
                YW_contSorted[2].Position = new Vector2(X2, YW_contSorted[2].Position.y);
                YW_contSorted[3].Position = new Vector2(X2, YW_contSorted[3].Position.y);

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
                    IPointWithUV[] YW_contSorted2 = YW_contours[0].Vertices.OrderBy(x => x.Position.y).ToArray();
                    if (isFirst)
                    {
                        Vector2 oldPoint1 = (Vector2)oldGreenWindow.CoordinateSystem.TransformPointFromCoordSys(YW_contSorted2[0].Position, C2);
                        // The lowest vertex is mapped into the old green system and tested against
                        // the bottom band; if it lay there, both lowest vertices move to Y1, the
                        // new green bottom.
                        if (PointInsideRect(down, oldPoint1))
                        {
                            YW_contSorted2[0].Position = new Vector2(YW_contSorted2[0].Position.x, Y1);
                            YW_contSorted2[1].Position = new Vector2(YW_contSorted2[1].Position.x, Y1);
                        }
                    }
                    if (isLast)
                    {
                        // For the top window, the third-lowest vertex, which is the lower of the
                        // top pair, is tested against the top band; on a hit, both top vertices
                        // move to Y2.
                        Vector2 oldPoint2 = (Vector2)oldGreenWindow.CoordinateSystem.TransformPointFromCoordSys(YW_contSorted2[2].Position, C2);
                        if (PointInsideRect(up, oldPoint2))
                        {
                            YW_contSorted2[2].Position = new Vector2(YW_contSorted2[2].Position.x, Y2);
                            YW_contSorted2[3].Position = new Vector2(YW_contSorted2[3].Position.x, Y2);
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
        private static void FindBorders(List<Garlarel.Contour> contours, CoordinateSystem greenCoord, CoordinateSystem YellowCoord, out float minX, out float maxX, out float minY, out float maxY)
        {
            Vector3 wGlobal4 = contours[0].Vertices[0].Position;
            Vector3 wYellowCoord = YellowCoord.TransformPointFromCoordSys(wGlobal4, greenCoord);

            minX = wYellowCoord.x;
            minY = wYellowCoord.y;
            maxX = minX;
            maxY = minY;
            foreach (var contour in contours)
            {
                foreach (var point in contour.Vertices)
                {
                    Vector3 wGlobal = point.Position;
                    Vector3 w = YellowCoord.TransformPointFromCoordSys(wGlobal, greenCoord);  // В системе желтого корректируем
                    if (w.x < minX)
                    {
                        minX = w.x;
                    }
                    if (w.x > maxX)
                    {
                        maxX = w.x;
                    }
                    if (w.y < minY)
                    {
                        minY = w.y;
                    }
                    if (w.y > maxY)
                    {
                        maxY = w.y;
                    }
                }
            }
        }
    }
}
