/*
 * The four floor points of a wall's two faces. Left and Right are named as in the scene's
 * right-handed plan, so in Unity's top view (x right, z up) Right lies on the left of the wall's
 * start-to-end direction. The Default points are offset straight out from the corners; the others
 * are mitred with the neighbouring wall at each corner, so joined walls meet without gaps.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Garlarel
{
    public class WallPoints
    {
        private readonly Wall _wall;
        public float LeftOffset;
        public float RightOffset;
        /// <summary>
        /// Left start, left end, right end, right start; filled by WallPointsGenerator.
        /// </summary>
        public Vector3[] FloorPoints;

        public WallPoints(Wall wall, float leftOffset, float rightOffset)
        {
            _wall = wall;
            LeftOffset = leftOffset;
            RightOffset = rightOffset;
        }

        private Vector3 Direction => (_wall.EndCorner.Position - _wall.StartCorner.Position).normalized;
        /// <summary>
        /// Perpendicular on the left side in the scene's plan: Unity's right of the direction.
        /// </summary>
        private Vector3 LeftNormal => Vector3.Cross(Vector3.up, Direction);

        public Vector3 Default_LeftStart => _wall.StartCorner.Position + LeftNormal * LeftOffset;
        public Vector3 Default_LeftEnd => _wall.EndCorner.Position + LeftNormal * LeftOffset;
        public Vector3 Default_RightStart => _wall.StartCorner.Position - LeftNormal * RightOffset;
        public Vector3 Default_RightEnd => _wall.EndCorner.Position - LeftNormal * RightOffset;

        public Vector3 LeftStart => Mitre(_wall.StartCorner, 1);
        public Vector3 LeftEnd => Mitre(_wall.EndCorner, -1);
        public Vector3 RightStart => Mitre(_wall.StartCorner, -1);
        public Vector3 RightEnd => Mitre(_wall.EndCorner, 1);

        /// <summary>
        /// The start point of the left face as last generated.
        /// </summary>
        public Vector3 Start => FloorPoints[0];

        /// <summary>
        /// side is +1 or -1 relative to Cross(up, u), where u points from the corner along this
        /// wall. The face line is intersected with the facing line of the next wall turning toward
        /// that side; a corner with no other wall, or a straight joint, keeps the plain offset.
        /// </summary>
        private Vector3 Mitre(WallCorner corner, int side)
        {
            var u = AwayFrom(_wall, corner);
            var pu = Vector3.Cross(Vector3.up, u);
            var own = Offset(_wall, corner, side);
            var p1 = corner.Position + pu * (side * own);

            var neighbour = corner.Walls.Where(w => w != _wall && w.StartCorner != w.EndCorner)
                .OrderBy(w => TurnAngle(u, side * pu, AwayFrom(w, corner))).FirstOrDefault();
            if (neighbour == null)
                return p1;
            var v = AwayFrom(neighbour, corner);
            var pv = Vector3.Cross(Vector3.up, v);
            var p2 = corner.Position + pv * (-side * Offset(neighbour, corner, -side));

            var denominator = u.x * v.z - u.z * v.x;
            if (Math.Abs(denominator) < 1E-4f)
                return p1;
            var d = p2 - p1;
            var t = (d.x * v.z - d.z * v.x) / denominator;
            return p1 + u * t;
        }

        private static Vector3 AwayFrom(Wall wall, WallCorner corner)
        {
            var other = wall.StartCorner == corner ? wall.EndCorner : wall.StartCorner;
            var d = other.Position - corner.Position;
            d.y = 0;
            return d.normalized;
        }

        /// <summary>
        /// The offset of the wall's face that lies on the given side of its away direction.
        /// </summary>
        private static float Offset(Wall wall, WallCorner corner, int side)
        {
            bool fromStart = wall.StartCorner == corner;
            return (side > 0) == fromStart ? wall.WallPoints.LeftOffset : wall.WallPoints.RightOffset;
        }

        private static float TurnAngle(Vector3 u, Vector3 towards, Vector3 v)
        {
            var angle = Math.Atan2(Vector3.Dot(v, towards.normalized), Vector3.Dot(v, u));
            if (angle <= 1E-6) angle += 2 * Math.PI;
            return (float)angle;
        }
    }
}

namespace WallTest
{
    using Garlarel;

    public static class WallPointsGenerator
    {
        /// <summary>
        /// The mitred floor outline of a wall: left start, left end, right end, right start.
        /// </summary>
        public static Vector3[] GeneratePoints(Wall wall)
        {
            var p = wall.WallPoints;
            return new[] { p.LeftStart, p.LeftEnd, p.RightEnd, p.RightStart };
        }
    }
}
