/*
 * One storey of the plan: its walls, corners, height and rooms. UpdateRooms walks the wall graph
 * and turns every closed face into a RoomContour: each wall side is followed to the next wall that
 * turns first clockwise, so bounded faces come out counter-clockwise in the top view (x right,
 * z up) and the outer face of each group of walls comes out clockwise.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Garlarel
{
    public class CornerCollection
    {
        public List<WallCorner> WallCorners = new List<WallCorner>();

        public void Add(WallCorner corner)
        {
            if (!WallCorners.Contains(corner))
                WallCorners.Add(corner);
        }

        public void Remove(WallCorner corner) => WallCorners.Remove(corner);
    }

    public class Floor
    {
        public List<Wall> Walls = new List<Wall>();
        public List<Room> Rooms = new List<Room>();
        public CornerCollection CornerCollection = new CornerCollection();
        public float Height;

        public Floor(float height)
        {
            Height = height;
        }

        public List<RoomContour> FindContours()
        {
            var used = new HashSet<(Wall, bool)>();
            var contours = new List<RoomContour>();
            foreach (var wall in Walls)
                foreach (var codirectional in new[] { true, false })
                {
                    if (used.Contains((wall, codirectional)))
                        continue;
                    var contour = new RoomContour();
                    var current = (wall, codirectional);
                    while (used.Add(current))
                    {
                        contour.Walls.Add(new OrientedWall(current.wall, current.codirectional));
                        current = Next(current.wall, current.codirectional);
                    }
                    var area = SignedArea(contour);
                    if (Mathf.Abs(area) < 1E-6f)
                        continue;
                    contour.Clockwise = area < 0;
                    contours.Add(contour);
                }
            return contours;
        }

        public void UpdateRooms()
        {
            var contours = FindContours();
            ContourChildsFinder.SetChilds(contours);
            Rooms = contours.Select(c => new Room(c)).ToList();
        }

        private static (Wall, bool) Next(Wall wall, bool codirectional)
        {
            var from = codirectional ? wall.StartCorner : wall.EndCorner;
            var at = codirectional ? wall.EndCorner : wall.StartCorner;
            var back = Angle(from.Position - at.Position);
            Wall best = wall;
            var bestTurn = float.MaxValue;
            foreach (var candidate in at.Walls)
            {
                var to = candidate.StartCorner == at ? candidate.EndCorner : candidate.StartCorner;
                var turn = back - Angle(to.Position - at.Position);
                while (turn <= 1E-6f) turn += 2 * Mathf.PI;
                if (candidate == wall) turn = 2 * Mathf.PI;
                if (turn < bestTurn)
                {
                    bestTurn = turn;
                    best = candidate;
                }
            }
            return (best, best.StartCorner == at);
        }

        private static float Angle(Vector3 d) => Mathf.Atan2(d.z, d.x);

        private static float SignedArea(RoomContour contour)
        {
            float area = 0;
            foreach (var w in contour.Walls)
            {
                var a = w.Codirectional ? w.Source.StartCorner.Position : w.Source.EndCorner.Position;
                var b = w.Codirectional ? w.Source.EndCorner.Position : w.Source.StartCorner.Position;
                area += a.x * b.z - b.x * a.z;
            }
            return area / 2;
        }
    }

    /// <summary>
    /// The floors of the loaded or drawn building, with the ground plane the cursor is cast on.
    /// </summary>
    public class Building
    {
        public List<Floor> Floors = new List<Floor>();
        public FloorsBuilder FloorsBuilder;
        public Plane Plane = new Plane(Vector3.up, Vector3.zero);

        public Building()
        {
            FloorsBuilder = new FloorsBuilder(this);
        }
    }

    /// <summary>
    /// The thickness each side of a newly drawn wall gets.
    /// </summary>
    public static class WallThicknessSetter
    {
        public static float LeftThickness = 0.1f;
        public static float RightThickness = 0.1f;
    }
}
