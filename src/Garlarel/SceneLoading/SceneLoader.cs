/*
 * Loads the scene file at PathToJson with its resources through the given data provider. When the
 * resources are in, it moves the scene by the ground position, builds the saved surfaces with
 * their outlines and materials, and turns the plan into the LoadedBuilding that the room tools
 * work on. Before any scene is loaded LoadedBuilding is an empty building to draw in.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Garlarel.DataManagement;
using Garlarel.SceneManagement.DTOs;
using Garlarel.SceneManagement.Loading;
using Garlarel.UI;
using UnityEngine;

namespace Garlarel
{
    public class SceneLoader : MonoBehaviour
    {
        public CeramicSceneLoader CeramicSceneLoader;
        public ProgressNotifier ProgressNotifier;
        public string PathToJson;
        public string PathToResourcesFolder;

        public static Building LoadedBuilding = new Building();
        public static Vector3 SceneOffset;

        public async Task RunAsync(IDataProvider dataProvider)
        {
            CeramicSceneLoader.SceneLoadedEvent += OnSceneLoaded;
            try
            {
                await CeramicSceneLoader.LoadAsync(PathToJson, PathToResourcesFolder, dataProvider, ProgressNotifier);
            }
            finally
            {
                CeramicSceneLoader.SceneLoadedEvent -= OnSceneLoaded;
            }
        }

        private void OnSceneLoaded(CeramicScene scene)
        {
            SceneOffset = scene.ground_position?.ToUnityVector3() ?? Vector3.zero;
            GuidDictionary.LoadedSurfaces.Clear();
            GuidDictionary.SurfacesWithOneGuid.Clear();
            var storage = CeramicSceneLoader.ObjectsStorage;
            foreach (var ceramicSurface in scene.surfaces ?? new CeramicSurface[0])
            {
                var surface = new Surface(ceramicSurface);
                if (ceramicSurface.shape != null && storage.Contours.TryGetValue(ceramicSurface.shape, out var contours))
                    surface.Polygon = new Polygon(contours.ConvertAll(Copier.CopyContour));
                GuidDictionary.LoadedSurfaces[ceramicSurface.guid] = surface;
                if (!GuidDictionary.SurfacesWithOneGuid.ContainsKey(ceramicSurface.guid))
                    GuidDictionary.SurfacesWithOneGuid[ceramicSurface.guid] = new List<Surface>();
                GuidDictionary.SurfacesWithOneGuid[ceramicSurface.guid].Add(surface);
                MeshBuilding.MeshFactory.Surface.UpdateMesh(surface, out _);
                if (surface.Mesh != null)
                    surface.Mesh.gameObject.SetActive(surface.Visible);
            }
            LoadedBuilding = global::SceneLoading.CeramicFloorConverter.Convert(scene.plan);
        }
    }
}
