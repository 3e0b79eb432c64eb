/*
 * Wraps LoadedSceneData.Lights, a list pairing each Unity Light with its CeramicLight description.
 * Lights are added, reconfigured or removed together with their entry. The CeramicLightLoader is
 * found on first use when none was assigned. Deleting shifts later indexes, so stored indexes go
 * stale after any removal.
 */
using UnityEngine;
using Garlarel.SceneManagement.DTOs;
using Garlarel.SceneManagement.Loading;

namespace Garlarel.Lighting
{
    public static class LightManager
    {
        public static CeramicLightLoader LightLoader;

        /// <summary>
        /// Counts entries in the shared light list whose description has the given type.
        /// </summary>
        public static int GetCount(CeramicLightType type)
        {
            int count = 0;
            foreach (var lightInfo in LoadedSceneData.Lights)
            {
                if(lightInfo.Item2.type == type)
                    count++;
            }

            return count;
        }

        private static void AddLight(string name, float power, CeramicLightType type, Vector3 position, Quaternion rotation)
        {
            if (LightLoader == null)
            {
                LightLoader = Object.FindObjectOfType<CeramicLightLoader>();
            }

            // Unit scale, then converted to a Z-up right-handed matrix for the CeramicLight
            // description.
            var matrix = new Matrix4x4();
            matrix.SetTRS(position, rotation, Vector3.one);

            var lightInfo = new CeramicLight()
            {
                name = name,
                type = type,
                power = power,
                matrix = CeramicMatrix4x4.FromUnityMatrix4x4(matrix, CoordinateSystemOrientation.ZUpRightHanded)
            };

            var light = LightLoader.Load(lightInfo);
            light.shadowNearPlane = 0.01f;
            // Appending at the end is what LightGrid relies on to find newly added lights.
            LoadedSceneData.Lights.Add((light, lightInfo));
        }

        public static void AddDirectionalLight(string name, float power, Vector3 position, Quaternion rotation)
        {
            AddLight(name, power, CeramicLightType.Directional, position, rotation);
        }

        public static void AddPointLights(string name, float power, params Vector3[] positions)
        {
            foreach (var position in positions)
            {
                AddLight(name, power, CeramicLightType.Point, position, Quaternion.identity);
            }
        }

        /// <summary>
        /// Creates count lights at the same position, so callers can place them afterwards.
        /// </summary>
        public static void AddPointLights(string name, float power, Vector3 position, int count)
        {
            for (int i = 0; i < count; i++)
            {
                AddLight(name, power, CeramicLightType.Point, position, Quaternion.identity);
            }
        }

        public static void ConfigureLights(float power, params int[] indexes)
        {
            if (LightLoader == null)
            {
                LightLoader = Object.FindObjectOfType<CeramicLightLoader>();
            }

            foreach (var index in indexes)
            {
                var (unityLight, ceramicInfo) = LoadedSceneData.Lights[index];
                // Writes the new power into the stored description, then lets the loader reapply
                // it to the Unity light.
                ceramicInfo.power = power;
                LightLoader.ConfigureLight(ceramicInfo, unityLight);
            }
        }

        public static void DeleteLight(int index)
        {
            // Destroys the light's GameObject and drops its entry. Each later entry moves down one
            // index.
            Object.Destroy(LoadedSceneData.Lights[index].Item1.gameObject);
            LoadedSceneData.Lights.RemoveAt(index);
        }

        public static void DeleteLight(Light light)
        {
            // Does nothing while the list holds two or fewer lights.
            if (LoadedSceneData.Lights.Count <= 2) return;
            DeleteLight(LoadedSceneData.Lights.FindIndex(x => x.Item1 == light));
        }

    }
}
