/*
 * Helpers the loaders and viewers share: bounds of scene data and of built objects, triangle
 * geometry, placing a transform from a matrix, reading file markers and a mutable box for values
 * shared between tasks.
 */
using System.IO;
using System.Linq;
using System.Text;
using Garlarel.SceneManagement.DTOs;
using Garlarel.Scripts.Utils;
using UnityEngine;

namespace Garlarel.Utils
{
    public class MutableBox<T>
    {
        public T Value;

        public MutableBox(T value)
        {
            Value = value;
        }
    }

    public static class BoundsUtils
    {
        public static Vector3[] GetCorners(Bounds b) =>
            Enumerable.Range(0, 8).Select(i => b.center + Vector3.Scale(b.extents,
                new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1))).ToArray();

        public static Bounds ToUnityBounds(this CeramicBounds bounds)
        {
            var a = bounds.min.ToUnityVector3(CoordinateSystemOrientation.ZUpRightHanded);
            var b = bounds.max.ToUnityVector3(CoordinateSystemOrientation.ZUpRightHanded);
            var result = new Bounds();
            result.SetMinMax(Vector3.Min(a, b), Vector3.Max(a, b));
            return result;
        }

        public static Bounds Move(this Bounds bounds, Vector3 offset) => new Bounds(bounds.center + offset, bounds.size);

        public static float FarthestPointDistance(this Bounds bounds, Vector3 point) =>
            GetCorners(bounds).Max(c => Vector3.Distance(c, point));
    }

    public static class GameObjectUtils
    {
        /// <summary>
        /// The bounds of every renderer below the object, or its position when it has none.
        /// </summary>
        public static Bounds CalculateGlobalBounds(GameObject go)
        {
            var renderers = go.GetComponentsInChildren<Renderer>();
            if (renderers.Length == 0)
                return new Bounds(go.transform.position, Vector3.zero);
            var bounds = renderers[0].bounds;
            foreach (var r in renderers)
                bounds.Encapsulate(r.bounds);
            return bounds;
        }
    }

    public static class GeometryUtils
    {
        /// <summary>
        /// The centre of the inscribed circle: the corners weighted by the opposite side lengths.
        /// </summary>
        public static Vector3 GetTriangleIncenter(Vector3 a, Vector3 b, Vector3 c)
        {
            var la = Vector3.Distance(b, c);
            var lb = Vector3.Distance(c, a);
            var lc = Vector3.Distance(a, b);
            var p = la + lb + lc;
            return p < 1E-9f ? a : (a * la + b * lb + c * lc) / p;
        }
    }

    public static class TransformUtils
    {
        /// <summary>
        /// Places the transform by a local-to-parent matrix; a mirrored matrix gets a negative x
        /// scale.
        /// </summary>
        public static void SetFromMatrix(this Transform transform, Matrix4x4 matrix)
        {
            transform.localPosition = matrix.GetColumn(3);
            transform.localRotation = matrix.rotation;
            var scale = matrix.lossyScale;
            if (Vector3.Dot(Vector3.Cross(matrix.GetColumn(0), matrix.GetColumn(1)), matrix.GetColumn(2)) < 0)
                scale.x = -scale.x;
            transform.localScale = scale;
        }
    }

    public static class BinaryReaderUtils
    {
        public static bool CheckSignature(this BinaryReader reader, string signature)
        {
            var expected = Encoding.ASCII.GetBytes(signature);
            return reader.ReadBytes(expected.Length).SequenceEqual(expected);
        }

        public static bool CheckMagic(this BinaryReader reader, byte[] magic) => reader.ReadBytes(magic.Length).SequenceEqual(magic);
    }
}
