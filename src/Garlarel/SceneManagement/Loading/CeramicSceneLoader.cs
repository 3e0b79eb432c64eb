/*
 * Builds an interactive scene from a saved JSON scene in a fixed sequence. It parses the file,
 * preloads resources, then creates objects, windows and insets, tile rows, wallpaper panels and
 * surface containers, all registered on one HierarchyBuilder whose Build call runs before the
 * windows are initialised. Room triggers are created next, and lights and planar reflections are
 * then bound to those triggers so they follow the player's presence. The steps share state through
 * CeramicScene, ObjectsStorage, LoadedSceneData and GuidDictionary.LoadedSurfaces, and Settings
 * flags decide which steps run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Garlarel.DataManagement;
using Garlarel.LightManagement;
using Garlarel.SceneManagement.DTOs;
using Garlarel.UI;
using Garlarel.Utils;
using Garlarel.Utils.Extensions;
using Garlarel.WallBuilding;
using MeshBuilding;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering.HighDefinition;
using UnityEngine.XR.Interaction.Toolkit;

namespace Garlarel.SceneManagement.Loading
{
    public class CeramicSceneLoader : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake, so the last loader to wake is the one other code reaches.
        /// </summary>
        public static CeramicSceneLoader Instance;

        public CeramicMeshLoader MeshLoader;
        public CeramicContourLoader ContourLoader;
        public CeramicObjectLoader ObjectLoader;
        public CeramicWindowLoader WindowLoader;
        public CeramicWallpaperLoader WallpaperLoader;
        public CeramicLightLoader LightLoader;
        public CeramicReflectionLoader ReflectionLoader;

        public Settings Settings;

        /// <summary>
        /// Top-level JSON property under which the scene object must sit; ParseSceneAsync throws if
        /// the document lacks it.
        /// </summary>
        public string SceneContainerKey;

        /// <summary>
        /// Makes a second LoadAsync call return at once while one is running; it is set back to
        /// false only after the reflections step.
        /// </summary>
        public bool IsLoading { get; private set; }

        public CeramicObjectsStorage ObjectsStorage;

        public event Action<CeramicScene> SceneLoadedEvent;
        public event Action ObjectsLoadedEvent;
        public static event Action WindowsLoaded;

        /// <summary>
        /// Invoked last, with the notifier already pushed into the final 0.25 sub-range, so
        /// subscribers can report that share themselves.
        /// </summary>
        public Action<ProgressNotifier> SceneBuildedEvent;

        public CeramicScene CeramicScene { get; private set; }

        private void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// Room triggers are created before lights and reflections because both search RoomManager
        /// for triggers around or touching them.
        /// </summary>
        public async Task LoadAsync(string scenePath, string resourcePath, IDataProvider dataProvider, ProgressNotifier progressNotifier = null)
        {
            if (IsLoading)
                return;
            IsLoading = true;
        
            var startTime = DateTime.Now;
            
            var container = new GameObject(System.IO.Path.GetFileNameWithoutExtension(scenePath));
            var hierarchyBuilder = new HierarchyBuilder(Settings.PriorIdType);

            // Clears storage and loaded-scene lists left from a previous scene before they are
            // filled again.
            ObjectsStorage.Clear();
            ObjectsStorage.Init(dataProvider);
            LoadedSceneData.Clear();

            progressNotifier?.UpdateText("Loading jscene");
            try
            {
                CeramicScene = await ParseSceneAsync(scenePath, dataProvider);
            }
            catch (CeramicSceneLoadingException e)
            {
                IsLoading = false;
                // LineNumber is 1-based while the split array is 0-based, hence the minus one. An
                // error with no line in the text, as in an empty file, shows no line.
                var line = e.SceneContent.Split('\n').ElementAtOrDefault(e.LineNumber - 1);
                Debug.LogError($"{e.Message}:\n{line}", gameObject);
                return;
            }
            // The initial 0.01 and the sub-ranges passed to Down below add up to the whole bar:
            // 0.01 + 0.25 + 0.25 + 0.24 + 0.25 = 1.
            progressNotifier?.UpdateProgress(0.01f);

            progressNotifier?.Down(0.25f);
            // Runs before any loader touches ObjectsStorage, since the cubemap, object, wallpaper
            // and window steps read resources from it.
            await ObjectsStorage.PreloadResourcesAsync(resourcePath, CeramicScene, progressNotifier);
            progressNotifier?.Up();

            SceneLoadedEvent?.Invoke(CeramicScene);

            if(CeramicScene.environment != null)
                CubemapLoader.Instance.Load(CeramicScene.environment, ObjectsStorage);

            if(Settings.CreateAmbientLight)
                CreateAmbientLight();

            if (Settings.LoadObjects)
            {
                progressNotifier?.Down(0.25f);
                await LoadObjectsAsync(progressNotifier);
                progressNotifier?.Up();
                ObjectsLoadedEvent?.Invoke();
            }

            // Stays null when tiles are off, and LoadWindowsAndInsets also returns null when the
            // scene has no areas, so InitWindows is skipped in both cases.
            List<AbstractWindow> windows = null;
            if (Settings.LoadTiles)
            {
                windows = LoadWindowsAndInsets(hierarchyBuilder);

                progressNotifier?.Down(0.24f);
                await LoadTilesAsync(hierarchyBuilder, progressNotifier);
                progressNotifier?.Up();
            }

            if (CeramicScene.painters != null)
                WallpaperLoader.Load(CeramicScene.painters, ObjectsStorage, hierarchyBuilder);

            UseOverridedWalls(hierarchyBuilder);
            
            // Build runs once, after objects, windows, tiles, wallpapers and surface containers
            // have all registered.
            hierarchyBuilder.Build();

            if (Settings.LoadTiles)
            {
                // Window Init waits until after Build, so each window sees the finished hierarchy.
                if(windows != null)
                    InitWindows(windows);
                
                WindowsLoaded?.Invoke();
            }

            LoadRoomTriggers();

            if (Settings.LoadLights)
                LoadLights();
            if (Settings.LoadReflections)
                LoadReflections();

            Debug.Log($"Scene building finished in {DateTime.Now - startTime}.", gameObject);
            
            IsLoading = false;
            
            progressNotifier?.Down(0.25f);
            SceneBuildedEvent?.Invoke(progressNotifier);
        }

        /// <summary>
        /// Loads the whole JSON into a JObject and maps each top-level property to a CeramicScene.
        /// For example, with SceneContainerKey "scene", the document { "scene": {...} } returns the
        /// inner object. A missing key or unreadable JSON is raised as
        /// CeramicSceneLoadingException, which LoadAsync logs.
        /// </summary>
        private async Task<CeramicScene> ParseSceneAsync(string scenePath, IDataProvider dataProvider)
        {
            using (var stream = await dataProvider.GetStreamAsync(scenePath))
            using(var sr = new System.IO.StreamReader(stream))
            {
                // The text is kept so that a parse error can show the line it failed on.
                var content = await sr.ReadToEndAsync();
                using var reader = new JsonTextReader(new System.IO.StringReader(content));
                try
                {
                    var document = JObject.Load(reader);

                    var results = document.ToObject<Dictionary<string, CeramicScene>>();

                    if (results.TryGetValue(SceneContainerKey, out var scene))
                        return scene;
                    else
                        throw new CeramicSceneLoadingException($"Scene container has wrong name. Expected: {SceneContainerKey}.", document.ToString(), 1, 1);
                }
                catch (JsonReaderException e)
                {
                    throw new CeramicSceneLoadingException(
                        $"Scene parse error. Bad character on line {e.LineNumber}, on position {e.LinePosition}.", e, content, e.LineNumber,
                        e.LinePosition);
                }
            }
        }
        
        /// <summary>
        /// Each object advances progress by 1/N of the current sub-range, so 4 objects add 0.25
        /// each. Task.Yield hands control back between objects, so the whole list is not built in
        /// one blocking step.
        /// </summary>
        private async Task LoadObjectsAsync(ProgressNotifier progressNotifier = null)
        {
            progressNotifier?.UpdateText("Loading objects");
            if (CeramicScene.objects == null)
                return;

            foreach (var ceramicObject in CeramicScene.objects)
            {
                var obj = ObjectLoader.Load(ceramicObject, CeramicScene.materials);
                // The loader returns null for an object whose mesh is missing; it is skipped.
                if (obj == null)
                    continue;
                
                if (ceramicObject.is_teleport_area)
                    obj.AddComponent<TeleportationArea>();
                
                obj.SetActive(ceramicObject.visible);
                
                // LoadReflections later walks this list to find mirror materials on object
                // renderers.
                LoadedSceneData.Objects.Add((obj, ceramicObject));
                
                progressNotifier?.UpdateProgress(1f / CeramicScene.objects.Length);

                await Task.Yield();
            }
        }

        /// <summary>
        /// Returns one entry per area, in area order; an unsupported area type logs an error and
        /// adds null for that slot.
        /// </summary>
        private List<AbstractWindow> LoadWindowsAndInsets(HierarchyBuilder hierarchyBuilder)
        {
            if (CeramicScene.areas == null)
                return null;

            var result = new List<AbstractWindow>();
            
            foreach (var area in CeramicScene.areas)
            {
                AbstractWindow window = null;

                switch (area.type)
                {
                    case CeramicAreaType.Black:
                        window = WindowLoader.LoadBlackWindow(area, hierarchyBuilder, true);
                        break;
                    case CeramicAreaType.Green:
                        window = WindowLoader.LoadGreenWindow(area, hierarchyBuilder);
                        break;
                    case CeramicAreaType.Yellow:
                        window = WindowLoader.LoadYellowWindow(area, hierarchyBuilder);
                        break;
                    case CeramicAreaType.Inset:
                        window = WindowLoader.LoadInset(area, hierarchyBuilder);
                        break;
                    default:
                        Debug.LogError($"Unsupported area type: {area.type}", gameObject);
                        break;
                }
                
                result.Add(window);
            }

            return result;
        }

        private void InitWindows(List<AbstractWindow> windows)
        {
            // An unsupported area left a null slot, which has nothing to initialise.
            foreach (var window in windows)
            {
                window?.Init();
            }
        }

        /// <summary>
        /// Each row key advances progress by 1/count, and the loop yields between rows just as
        /// LoadObjectsAsync does between objects.
        /// </summary>
        private async Task LoadTilesAsync(HierarchyBuilder hierarchyBuilder, ProgressNotifier progressNotifier = null)
        {
            progressNotifier?.UpdateText("Loading tiles");
            if (CeramicScene.rows == null)
                return;

            foreach (var key in CeramicScene.rows.Keys)
            {
                WindowLoader.LoadTiles(key, CeramicScene, hierarchyBuilder);
                progressNotifier?.UpdateProgress(1f / CeramicScene.rows.Keys.Count);
                
                await Task.Yield();
            }
        }

        /// <summary>
        /// Registers every loaded surface that has a mesh, keyed by its scene guid, with a fresh
        /// child container.
        /// </summary>
        private void UseOverridedWalls(HierarchyBuilder hierarchyBuilder)
        {
            foreach (var surf in GuidDictionary.LoadedSurfaces)
            {
                if(surf.Value.Mesh == null)
                    continue;

                var container = new GameObject("Container");
                // Because worldPositionStays is false, the container sits at the mesh origin; its
                // world rotation is then taken from the surface's stored Rotation.
                container.transform.SetParent(surf.Value.Mesh.transform, false);
                container.transform.rotation = surf.Value.Rotation;

                hierarchyBuilder.RegisterObject(null, null, Guid.Parse(surf.Value.Ids.scene_guid), null, surf.Value.Mesh.gameObject, container);
            }
        }

        /// <summary>
        /// Only rooms with a world-space AABB get a trigger; a scene with no plan or floors gets
        /// none.
        /// </summary>
        private void LoadRoomTriggers()
        {
            if (CeramicScene.plan == null || CeramicScene.plan.floors == null)
                return;

            var roomManager = RoomManager.Instance;
            
            foreach (var floor in CeramicScene.plan.floors)
            {
                if (floor.rooms == null)
                    continue;
                
                foreach (var ceramicRoom in floor.rooms.Values)
                {
                    if(ceramicRoom.world_aabb == null)
                        continue;
                    
                    roomManager.CreateRoom(ceramicRoom);
                }
            }
        }
        
        /// <summary>
        /// A light inside a room trigger's bounds gets its range from FarthestPointDistance, starts
        /// disabled and is toggled by that room's PlayerInRoom event. Only the first containing
        /// trigger is used. Lights outside every trigger keep the settings LightLoader gave them.
        /// </summary>
        private void LoadLights()
        {
            if (CeramicScene.lights == null)
                return;
            
            var roomManager = RoomManager.Instance;
            
            foreach (var ceramicLight in CeramicScene.lights)
            {
                var light = LightLoader.Load(ceramicLight);

                var point = light.transform.position;

                LoadedSceneData.Lights.Add((light, ceramicLight));

                foreach (var roomTrigger in roomManager)
                {
                    if (roomTrigger.Bounds.Contains(point))
                    {
                        light.range = roomTrigger.Bounds.FarthestPointDistance(point);
                        
                        light.enabled = false;
                        roomTrigger.PlayerInRoom.AddListener(value => light.enabled = value);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Each floor that has at least one room AABB gets two rectangle lights, one on the top
        /// face of the merged room box and one on the bottom face. The second Where guarantees a
        /// non-empty sequence, which the unseeded Aggregate requires.
        /// </summary>
        private void CreateAmbientLight()
        {
            if (CeramicScene.plan == null || CeramicScene.plan.floors == null)
                return;

            foreach (var floor in CeramicScene.plan.floors.Where(floor => floor.rooms != null).Where(floor => floor.rooms.Values.Any(room => room.world_aabb != null)))
            {
                var floorBounds = floor.rooms.Values.Where(room => room.world_aabb != null)
                    .Select(room => room.world_aabb.ToUnityBounds().Move(-SceneLoader.SceneOffset))
                    .Aggregate((a, b) =>
                    {
                        // Bounds is a struct, so Encapsulate changes the local copy a, which must
                        // be returned to carry the merge forward.
                        a.Encapsulate(b);
                        return a;
                    });

                CreateAreaLight(floorBounds, Vector3.up);
                CreateAreaLight(floorBounds, Vector3.down);
            }
        }

        /// <summary>
        /// Example: center (0,1.5,0) and extents (5,1.5,4) with side up put the light at (0,3,0),
        /// facing the center. The shape is 10 by 8, and the range is the length of (0,3,0), which
        /// is 3: the box's full height.
        /// </summary>
        private static void CreateAreaLight(Bounds floor, Vector3 side)
        {
            var lightGameObject = new GameObject("Light", typeof(Light), typeof(HDAdditionalLightData));
            var light = lightGameObject.GetComponent<Light>();
            var lightData = light.GetComponent<HDAdditionalLightData>();

            light.type = LightType.Rectangle;
            light.color = Color.white;
            light.transform.position = floor.center + Vector3.Scale(side, floor.extents);
            light.transform.LookAt(floor.center);
                
            lightData.shapeWidth = floor.size.x;
            lightData.shapeHeight = floor.size.z;
            lightData.intensity = 200f;
            lightData.range = Vector3.Scale(side, floor.size).magnitude;
        }

        /// <summary>
        /// Runs three passes: a volume reflection for every room, full-resolution planar
        /// reflections on loaded surfaces with a mesh, then half-resolution ones on object
        /// renderers. A planar reflection needs a material listed in the scene, with
        /// reflectionLevel above zero and a mirror-like name. ActivatePlanarReflections runs after
        /// all of them are created.
        /// </summary>
        private void LoadReflections()
        {
            if (CeramicScene.plan == null || CeramicScene.plan.floors == null)
                return;
            
            var roomManager = RoomManager.Instance;

            foreach (var floor in CeramicScene.plan.floors)
            {
                if (floor.rooms == null)
                    continue;

                foreach (var ceramicRoom in floor.rooms.Values)
                {
                    ReflectionLoader.LoadVolumeReflection(ceramicRoom);
                }
            }

            foreach (var surf in GuidDictionary.LoadedSurfaces.Values)
            {
                if (CeramicScene.materials == null)
                    continue;
                
                if (surf.Mesh != null && surf.Material?.name != null
                    && CeramicScene.materials.TryGetValue(surf.Material.name, out var mat)
                    && mat is { reflectionLevel: > 0 } && IsMirrorName(surf.Material.name))
                {
                    var reflection = ReflectionLoader.LoadPlanarReflection(surf.Mesh.gameObject, CubemapReflectionLOD.RuntimeResolutionType.Full);

                    // Surface reflections are enabled only while the player is in a trigger whose
                    // bounds intersect the surface collider.
                    roomManager.AddListenerIfAny(roomManager
                        .Where(trigger => trigger.Bounds.Intersects(surf.MeshCollider.bounds)).ToList(),
                        value => reflection.enabled = value);
                }
            }

            foreach (var (obj, _) in LoadedSceneData.Objects)
            {
                var meshRenderers = obj.GetComponentsInChildren<MeshRenderer>();
                foreach (var renderer in meshRenderers)
                {
                    if (CeramicScene?.materials == null)
                        return;

                    var matName = renderer.sharedMaterial?.name;

                    // Transform enumeration covers direct children only, so this skips a renderer
                    // whose immediate child already holds a probe.
                    if (renderer.transform.Cast<Transform>()
                            .Where(child => child.GetComponent<PlanarReflectionProbe>() != null).Any()) continue;

                    if (!string.IsNullOrEmpty(matName)
                        && CeramicScene.materials.TryGetValue(matName, out var mat)
                        && mat is { reflectionLevel: > 0 } && IsMirrorName(matName))
                    {
                        var reflection = ReflectionLoader.LoadPlanarReflection(renderer.gameObject, CubemapReflectionLOD.RuntimeResolutionType.Half).GetComponent<PlanarReflectionLOD>();
                        
                        roomManager.AddListenerIfAny(roomManager
                            .Where(trigger => trigger.Bounds.Intersects(renderer.bounds)).ToList(),
                            value => reflection.forsedOff = !value);
                    }
                }
            }

            ReflectionLoader.ActivatePlanarReflections();
        }

        /// <summary>
        /// Matches the lowercased name against three fixed substrings; ToLower follows the current
        /// culture.
        /// </summary>
        private static bool IsMirrorName(string name)
        {
            var nameLower = name.ToLower();
            return nameLower.Contains("зеркало") || nameLower.Contains("mirror") || nameLower.Contains("zerkalmznaya");
        }
    }
}
