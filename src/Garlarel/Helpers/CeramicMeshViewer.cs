/*
 * Downloads a mesh from MeshUrl and shows it under a new "Mesh" object. Each multi-mesh gets a
 * child and each mesh a grandchild with the shared Material. Download errors are logged and stop
 * the method before anything is built. When SetLights is on, point lights are placed around the
 * mesh bounds. Start is async void, so the work finishes on later frames.
 */
using Garlarel.SceneManagement.DTOs;
using Garlarel.SceneManagement.Loading;
using Garlarel.Exceptions;
using System;
using System.Collections.Generic;
using UnityEngine;
using Garlarel.Utils;

namespace Garlarel.Helpers
{
    public class CeramicMeshViewer : MonoBehaviour
    {
        public CeramicMeshLoader MeshLoader;
        public string MeshUrl;
        public Material Material;
        public bool SetLights;
        public Settings Settings;

        private async void Start()
        {
            var dataProvider = new DataManagement.WebRequestDataProvider(Settings);
            var startTime = DateTime.Now;
            System.IO.Stream stream;
            try
            {
                stream = await dataProvider.GetStreamAsync(MeshUrl);
            }
            catch(CeramicMeshLoadingException e)
            {
                // Loading errors report the byte position, with the inner exception logged
                // separately when there is one.
                if (e.InnerException != null)
                {
                    Debug.LogError($"Error while loading mesh. Position: {e.ByteNumber}, Inner exception: \"{e.InnerException}\".");
                    Debug.LogException(e.InnerException);
                }
                else
                    Debug.LogError($"Error while loading mesh. Position: {e.ByteNumber}. \"{e.Message}\".");
                return;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return;
            }

            List<CeramicMultiMesh> meshes;
            // The stream is disposed once parsing ends, even if Load throws.
            using (stream)
            {
                meshes = MeshLoader.Load(stream);
            }

            var go = new GameObject("Mesh");
            foreach (var multiMesh in meshes)
            {
                // Multi-meshes whose Meshes is not an IEnumerable<Mesh> are skipped and get no
                // object.
                if(multiMesh.Meshes is IEnumerable<Mesh> enumMeshes)
                {
                    var multiMeshGo = new GameObject();
                    multiMeshGo.transform.SetParent(go.transform, false);

                    foreach (var mesh in enumMeshes)
                    {
                        var meshGo = new GameObject();
                        meshGo.transform.SetParent(multiMeshGo.transform, false);
                        meshGo.AddComponent<MeshRenderer>().material = Material;
                        meshGo.AddComponent<MeshFilter>().sharedMesh = mesh;
                    }
                }
            }

            if (SetLights)
            {
                var lightGo = new GameObject() { name = "Lights" };

                // One point light at each corner of the combined bounds of the built hierarchy.
                foreach(var corner in BoundsUtils.GetCorners(GameObjectUtils.CalculateGlobalBounds(go)))
                {
                    var newGo = new GameObject() { name = "Light" };

                    var light = newGo.AddComponent<Light>();
                    light.type = LightType.Point;
                    light.transform.position = corner;
                    // World position is kept on parenting. With Lights at the origin, scaling it
                    // by 2 then doubles each light's position, so a corner at (1,0,3) ends up at
                    // (2,0,6).
                    newGo.transform.SetParent(lightGo.transform, true);
                }
                lightGo.transform.localScale = new Vector3(2f, 2f, 2f);
            }

            // The time shown covers the download as well as the build.
            Debug.Log($"Loaded in {DateTime.Now - startTime}.");
        }
    }
}
