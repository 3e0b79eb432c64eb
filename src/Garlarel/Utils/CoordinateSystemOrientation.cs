/*
 * Axis conventions of saved scenes and of Unity. Going between Z-up right-handed and Y-up
 * left-handed swaps y and z, a mirror that also turns one handedness into the other. A matrix is
 * converted on both sides: its output basis by the first pair of orientations and the vectors it
 * takes in by the second pair.
 */
using UnityEngine;

namespace Garlarel.SceneManagement.DTOs
{
    public enum CoordinateSystemOrientation
    {
        YUpLeftHanded,
        ZUpRightHanded
    }
}

namespace Garlarel.Scripts.Utils
{
    using Garlarel.SceneManagement.DTOs;

    public static class VectorOrientationExtensions
    {
        public static Vector3 Convert(this Vector3 v, CoordinateSystemOrientation source, CoordinateSystemOrientation target) =>
            source == target ? v : new Vector3(v.x, v.z, v.y);

        public static Vector4 Convert(this Vector4 v, CoordinateSystemOrientation source, CoordinateSystemOrientation target) =>
            source == target ? v : new Vector4(v.x, v.z, v.y, v.w);
    }
}

namespace Garlarel.Utils
{
    using Garlarel.SceneManagement.DTOs;

    public static class MatrixOrientationExtensions
    {
        private static Matrix4x4 Basis(CoordinateSystemOrientation source, CoordinateSystemOrientation target) =>
            source == target ? Matrix4x4.identity : new Matrix4x4(new Vector4(1, 0, 0, 0), new Vector4(0, 0, 1, 0), new Vector4(0, 1, 0, 0), new Vector4(0, 0, 0, 1));

        public static Matrix4x4 Convert(this Matrix4x4 m, CoordinateSystemOrientation source, CoordinateSystemOrientation target,
            CoordinateSystemOrientation? sourceVector = null, CoordinateSystemOrientation? targetVector = null)
        {
            return Basis(source, target) * m * Basis(sourceVector ?? source, targetVector ?? target).inverse;
        }
    }
}
