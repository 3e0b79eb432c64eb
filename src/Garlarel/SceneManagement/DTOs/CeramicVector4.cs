/*
 * Stores four floats as a list, converted like CeramicVector3 but including w. CeramicMatrix4x4
 * calls both directions with YUpLeftHanded, so its columns pass with matching source and target
 * and the axis change is left to the matrix-level conversion. Fewer than four entries throws on
 * read.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Garlarel.Scripts.Utils;
using Garlarel.Utils;
using UnityEngine;

namespace Garlarel.SceneManagement.DTOs
{
    public class CeramicVector4: List<float>
    {
        public Vector4 ToUnityVector4(CoordinateSystemOrientation sourceOrientation = CoordinateSystemOrientation.ZUpRightHanded)
        {
            return new Vector4(this[0], this[1], this[2], this[3]).Convert(sourceOrientation, CoordinateSystemOrientation.YUpLeftHanded);
        }

        public static CeramicVector4 FromUnityVector4(
            Vector4 vector, 
            CoordinateSystemOrientation targetOrientation = CoordinateSystemOrientation.ZUpRightHanded
        ) {
            vector = vector.Convert(CoordinateSystemOrientation.YUpLeftHanded, targetOrientation);
            var result = new CeramicVector4();
            result.Add(vector.x);
            result.Add(vector.y);
            result.Add(vector.z);
            result.Add(vector.w);
            return result;
        }
    }
}
