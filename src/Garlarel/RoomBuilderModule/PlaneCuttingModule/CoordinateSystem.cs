/*
 * A local frame given by a local-to-world matrix: 2D outlines live in its XY plane. Points move
 * between frames through world space.
 */
using UnityEngine;

namespace Garlarel
{
    public class CoordinateSystem
    {
        public Matrix4x4 Matrix;

        public CoordinateSystem(Matrix4x4 matrix)
        {
            Matrix = matrix;
        }

        public Vector3 TransformPoint(Vector3 point) => Matrix.MultiplyPoint3x4(point);

        public Vector3 TransformVector(Vector3 vector) => Matrix.MultiplyVector(vector);

        public Vector3 InverseTransformPoint(Vector3 point) => Matrix.inverse.MultiplyPoint3x4(point);

        /// <summary>
        /// Takes a point given in the other frame and expresses it in this one.
        /// </summary>
        public Vector3 TransformPointFromCoordSys(Vector3 point, CoordinateSystem other) => InverseTransformPoint(other.TransformPoint(point));

        /// <summary>
        /// Moves the origin to a world position, keeping the axes.
        /// </summary>
        public void SetCenter(Vector3 center)
        {
            Matrix.SetColumn(3, new Vector4(center.x, center.y, center.z, 1));
        }
    }
}
