/*
 * Stores three floats as a list and converts them between a scene orientation (Z-up right-handed
 * by default) and Unity's Y-up left-handed axes. ToUnityVector3 reads the first three entries, so
 * fewer throws from the list indexer. FromUnityVector3 converts back before storing x, y and z.
 */
using System.Collections.Generic;
using Garlarel.Scripts.Utils;
using Garlarel.Utils;

namespace Garlarel.SceneManagement.DTOs
{
    using UnityEngine;

    public class CeramicVector3 : List<float>
    {
        public Vector3 ToUnityVector3(CoordinateSystemOrientation sourceOrientation = CoordinateSystemOrientation.ZUpRightHanded)
        {
            return new Vector3(this[0], this[1], this[2]).Convert(sourceOrientation, CoordinateSystemOrientation.YUpLeftHanded);
        }

        public static CeramicVector3 FromUnityVector3(Vector3 vector, CoordinateSystemOrientation targetOrientation = CoordinateSystemOrientation.ZUpRightHanded)
        {
            vector = vector.Convert(CoordinateSystemOrientation.YUpLeftHanded, targetOrientation);
            var result = new CeramicVector3();
            result.Add(vector.x);
            result.Add(vector.y);
            result.Add(vector.z);
            return result;
        }
    }
}
