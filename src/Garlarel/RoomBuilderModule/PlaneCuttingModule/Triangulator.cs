/*
 * Cuts plane polygons into triangles: holes are joined to their outer contour by a bridge to the
 * nearest visible vertex, and the joined outline is ear-clipped.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Garlarel.RoomBuilderModule.PlaneCuttingModule
{
    public static class Triangulator
    {
        /// <summary>
        /// Even-odd rule: a ray from p toward +x flips the result at each edge it crosses. For the
        /// unit square and p = (0.5, 0.5), only the edge at x = 1 is crossed, so p is inside.
        /// </summary>
        public static bool PointInContour(Vector2 p, Contour contour)
        {
            bool inside = false;
            var v = contour.Vertices;
            for (int i = 0, j = v.Count - 1; i < v.Count; j = i++)
            {
                Vector2 a = v[i].Position, b = v[j].Position;
                // The first test means a.y and b.y differ, so the division never divides by zero.
                if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x)
                    inside = !inside;
            }
            return inside;
        }

        /// <summary>
        /// A contour lies inside another when its centroid of vertices does.
        /// </summary>
        public static bool Inside(Contour inner, Contour outer)
        {
            // Only the average of the vertices is tested, so a contour lying partly outside can
            // still count as inside.
            var c = Vector2.zero;
            foreach (var p in inner.Vertices) c += p.Position;
            return PointInContour(c / inner.Vertices.Count, outer);
        }

        /// <summary>
        /// Returns the outline of the outer contour, counter-clockwise, with each hole spliced in
        /// clockwise through a two-way bridge.
        /// </summary>
        public static List<IPointWithUV> Merge(Contour outer, List<Contour> holes)
        {
            // Works on new lists, so the contours' own vertex order is untouched.
            var result = Oriented(outer, true);
            // Holes are handled from the rightmost outward; bridges added for earlier holes become
            // part of the outline that later holes connect to.
            foreach (var hole in holes.OrderByDescending(h => h.Vertices.Max(p => p.Position.x)))
            {
                var h = Oriented(hole, false);
                var hi = h.IndexOf(h.OrderByDescending(p => p.Position.x).First());
                var hp = h[hi].Position;
                var best = -1;
                for (int i = 0; i < result.Count; i++)
                {
                    if (!Visible(hp, result[i].Position, result, h)) continue;
                    if (best < 0 || (result[i].Position - hp).magnitude < (result[best].Position - hp).magnitude)
                        best = i;
                }
                // A hole with no visible outline vertex is left out of the result.
                if (best < 0) continue;
                var splice = new List<IPointWithUV>();
                // k runs to h.Count inclusive, so the start vertex is repeated. For a 4-point hole
                // with hi = 2 this gives 2, 3, 0, 1, 2, then result[best] again, and the outline
                // goes out along the bridge and back.
                for (int k = 0; k <= h.Count; k++) splice.Add(h[(hi + k) % h.Count]);
                splice.Add(result[best]);
                result.InsertRange(best + 1, splice);
            }
            return result;
        }

        private static List<IPointWithUV> Oriented(Contour c, bool counterClockwise)
        {
            var list = c.Vertices.ToList();
            // A contour with zero area counts as clockwise.
            if ((c.SignedArea() > 0) != counterClockwise) list.Reverse();
            return list;
        }

        private static bool Visible(Vector2 a, Vector2 b, List<IPointWithUV> outline, List<IPointWithUV> hole)
        {
            foreach (var ring in new[] { outline, hole })
                for (int i = 0; i < ring.Count; i++)
                {
                    Vector2 c = ring[i].Position, d = ring[(i + 1) % ring.Count].Position;
                    // Edges that touch either end of the bridge are skipped, so shared endpoints
                    // do not block it.
                    if (c == a || c == b || d == a || d == b) continue;
                    if (SegmentsCross(a, b, c, d)) return false;
                }
            return true;
        }

        private static float Cross(Vector2 o, Vector2 a, Vector2 b) => (a.x - o.x) * (b.y - o.y) - (a.y - o.y) * (b.x - o.x);

        /// <summary>
        /// Only proper crossings count: each segment's ends must lie strictly on opposite sides of
        /// the other. Touching or collinear segments pass.
        /// </summary>
        private static bool SegmentsCross(Vector2 a, Vector2 b, Vector2 c, Vector2 d) =>
            Cross(a, b, c) * Cross(a, b, d) < 0 && Cross(c, d, a) * Cross(c, d, b) < 0;

        /// <summary>
        /// Ear clipping of a simple outline; the triangles are counter-clockwise.
        /// </summary>
        public static List<(int, int, int)> EarClip(List<Vector2> points)
        {
            // The triples index into points, not into positions.
            var result = new List<(int, int, int)>();
            var idx = Enumerable.Range(0, points.Count).ToList();
            float area = 0;
            for (int i = 0; i < points.Count; i++)
                area += Cross(Vector2.zero, points[i], points[(i + 1) % points.Count]);
            // The sum is twice the signed area; a clockwise outline is walked in reverse, so idx
            // always runs counter-clockwise.
            if (area < 0) idx.Reverse();

            // Caps the passes at n² + 10, so the loop ends even on bad outlines.
            var guard = idx.Count * idx.Count + 10;
            while (idx.Count > 3 && guard-- > 0)
            {
                bool clipped = false;
                for (int i = 0; i < idx.Count; i++)
                {
                    int p = idx[(i + idx.Count - 1) % idx.Count], c = idx[i], n = idx[(i + 1) % idx.Count];
                    // Reflex and nearly collinear corners cannot be ears.
                    if (Cross(points[p], points[c], points[n]) <= 1E-9f) continue;
                    bool ear = true;
                    foreach (var o in idx)
                    {
                        // Points at the same place as a triangle corner are ignored; bridges put
                        // the same position in the outline twice, and those copies would otherwise
                        // block every ear next to a bridge.
                        if (o == p || o == c || o == n || points[o] == points[p] || points[o] == points[c] || points[o] == points[n]) continue;
                        // A point inside the triangle or on its edge (every cross product ≥ 0 for
                        // a counter-clockwise triangle) rules the ear out.
                        if (Cross(points[p], points[c], points[o]) >= 0 && Cross(points[c], points[n], points[o]) >= 0 && Cross(points[n], points[p], points[o]) >= 0)
                        {
                            ear = false;
                            break;
                        }
                    }
                    if (!ear) continue;
                    result.Add((p, c, n));
                    idx.RemoveAt(i);
                    clipped = true;
                    // After each clip the scan starts over from the beginning of the shorter list.
                    break;
                }
                // When no ear is found the loop stops, and the triangles clipped so far are
                // returned.
                if (!clipped) break;
            }
            // With fewer than 3 points, no triangle is produced.
            if (idx.Count == 3) result.Add((idx[0], idx[1], idx[2]));
            return result;
        }
    }
}
