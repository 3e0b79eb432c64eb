/*
 * Stores two floats as a list and converts them to and from Vector2 with no axis change. Reading
 * needs at least two entries, and extra entries are ignored.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Garlarel.SceneManagement.DTOs
{
    public class CeramicVector2: List<float>
    {
        public Vector2 ToUnityVector2()
        {
            return new Vector2(this[0], this[1]);
        }

        public static CeramicVector2 FromUnityVector2(Vector2 vector)
        {
            var result = new CeramicVector2();
            result.Add(vector.x);
            result.Add(vector.y);
            return result;
        }
    }
}
