/*
 * What the last scene load made: its lights with their descriptions and its objects with theirs.
 */
using System.Collections.Generic;
using Garlarel.SceneManagement.DTOs;
using UnityEngine;

namespace Garlarel
{
    public static class LoadedSceneData
    {
        public static List<(Light, CeramicLight)> Lights = new List<(Light, CeramicLight)>();
        public static List<(GameObject, CeramicObject)> Objects = new List<(GameObject, CeramicObject)>();

        public static void Clear()
        {
            Lights.Clear();
            Objects.Clear();
        }
    }
}
