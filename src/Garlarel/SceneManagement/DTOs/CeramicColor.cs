/*
 * Stores a colour as a list of three or four floats, red first; a missing alpha is 1.
 */
using System.Collections.Generic;

namespace Garlarel.SceneManagement.DTOs
{
    public class CeramicColor : List<float>
    {
    }
}

namespace Garlarel.UnityWrappers
{
    using Garlarel.SceneManagement.DTOs;
    using UnityEngine;

    public static class ColorWrapper
    {
        public static Color ToUnityColor(this CeramicColor color) =>
            new Color(color[0], color[1], color[2], color.Count > 3 ? color[3] : 1);
    }
}
