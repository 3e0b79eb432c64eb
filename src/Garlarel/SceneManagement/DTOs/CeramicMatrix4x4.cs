/*
 * Stores a 4x4 matrix as a list of four CeramicVector4 entries and converts it to and from Unity's
 * Matrix4x4. Each stored entry becomes one Unity column. The axis change between the scene's
 * orientation (Z-up right-handed by default) and Unity's Y-up left-handed one is applied once to
 * the whole matrix by Convert, not per vector.
 */
using System;
using System.Collections.Generic;
using Garlarel.Utils;
using UnityEngine;

namespace Garlarel.SceneManagement.DTOs
{
    public class CeramicMatrix4x4: List<CeramicVector4>
    {
        public Matrix4x4 ToUnityMatrix(
            CoordinateSystemOrientation sourceOrientation = CoordinateSystemOrientation.ZUpRightHanded, 
            CoordinateSystemOrientation? sourceVectorOrientation = null
        ) {
            // The vector orientation defaults to the same orientation as the basis when the caller
            // gives none.
            sourceVectorOrientation ??= sourceOrientation;
            
            // Matrix4x4's four-vector constructor takes columns. Each entry is read with
            // YUpLeftHanded as both source and target, and fewer than four entries throws from the
            // list indexer.
            return new Matrix4x4(
                    this[0].ToUnityVector4(CoordinateSystemOrientation.YUpLeftHanded),
                    this[1].ToUnityVector4(CoordinateSystemOrientation.YUpLeftHanded),
                    this[2].ToUnityVector4(CoordinateSystemOrientation.YUpLeftHanded),
                    this[3].ToUnityVector4(CoordinateSystemOrientation.YUpLeftHanded)
                ).Convert(sourceOrientation, CoordinateSystemOrientation.YUpLeftHanded, sourceVectorOrientation);
        }

        public static CeramicMatrix4x4 FromUnityMatrix4x4(
            Matrix4x4 matrix,           
            CoordinateSystemOrientation targetOrientation = CoordinateSystemOrientation.ZUpRightHanded,
            CoordinateSystemOrientation? targetVectorOrientation = null
        ) {
            targetVectorOrientation ??= targetOrientation;
            
            matrix = matrix.Convert(
                CoordinateSystemOrientation.YUpLeftHanded, 
                targetOrientation,
                null,
                targetVectorOrientation
            );

            // Mirrors ToUnityMatrix: the whole matrix is converted first, then each column is
            // stored with matching source and target orientation.
            return new CeramicMatrix4x4
            {
                CeramicVector4.FromUnityVector4(matrix.GetColumn(0), CoordinateSystemOrientation.YUpLeftHanded),
                CeramicVector4.FromUnityVector4(matrix.GetColumn(1), CoordinateSystemOrientation.YUpLeftHanded),
                CeramicVector4.FromUnityVector4(matrix.GetColumn(2), CoordinateSystemOrientation.YUpLeftHanded),
                CeramicVector4.FromUnityVector4(matrix.GetColumn(3), CoordinateSystemOrientation.YUpLeftHanded)
            };
        }
    }
}
