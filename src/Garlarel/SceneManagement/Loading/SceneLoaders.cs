/*
 * Scene parts made from loaded resources: lights from their descriptions, windows, insets and tile
 * rows from the scene's areas and rows, and the environment cubemap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garlarel.DataManagement;
using Garlarel.SceneManagement.DTOs;
using Garlarel.Utils;
using SceneSelection;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;

namespace Garlarel.SceneManagement.Loading
{
    public class CeramicLightLoader : MonoBehaviour
    {
        /// <summary>
        /// Light intensity per unit of the scene's light power.
        /// </summary>
        public float PowerScale = 0.01f;

        /// <summary>
        /// Adds HDRP's additional light data only when the active pipeline asset is HDRP, but
        /// always adds the LightSelectable that ConfigureLight later sets.
        /// </summary>
        public Light CreateLight()
        {
            var go = new GameObject("Light");
            var light = go.AddComponent<Light>();
            if (GraphicsSettings.renderPipelineAsset is HDRenderPipelineAsset)
                go.AddComponent<HDAdditionalLightData>();
            go.AddComponent<LightSelectable>();
            return light;
        }

        public Light Load(CeramicLight ceramicLight)
        {
            var light = CreateLight();
            ConfigureLight(ceramicLight, light);
            return light;
        }

        /// <summary>
        /// Applies type, power and placement; the position is moved by the scene offset.
        /// </summary>
        public void ConfigureLight(CeramicLight ceramicLight, Light light)
        {
            light.name = ceramicLight.name ?? "Light";
            // Area maps to Unity's rectangle light, while Point and any value outside the enum
            // become a point light.
            light.type = ceramicLight.type switch
            {
                CeramicLightType.Directional => LightType.Directional,
                CeramicLightType.Spot => LightType.Spot,
                CeramicLightType.Area => LightType.Rectangle,
                _ => LightType.Point
            };
            // Intensity scales linearly; a power of 1500 with the default scale gives 15. The same
            // value is stored as the selectable's maximum.
            light.intensity = ceramicLight.power * PowerScale;
            if (light.TryGetComponent<LightSelectable>(out var selectable))
                selectable.MaxIntencity = light.intensity;
            // Without a matrix, the light keeps its current pose and no scene offset is applied.
            if (ceramicLight.matrix != null)
            {
                // The pose is read as Z-up right-handed data, then the position is shifted by
                // SceneLoader.SceneOffset, the same offset the plan's corners are moved by.
                light.transform.SetFromMatrix(ceramicLight.matrix.ToUnityMatrix(CoordinateSystemOrientation.ZUpRightHanded));
                light.transform.position -= SceneLoader.SceneOffset;
            }
        }
    }

    public class CeramicWindowLoader : MonoBehaviour
    {
        public CeramicObjectsStorage ObjectsStorage;
        /// <summary>
        /// Windows made so far, keyed by guid, so that later green and yellow windows can find
        /// their parent; a repeated guid keeps the last window.
        /// </summary>
        private readonly Dictionary<string, AbstractWindow> _windows = new Dictionary<string, AbstractWindow>();

        public BlackWindow LoadBlackWindow(CeramicArea area, HierarchyBuilder hierarchyBuilder, bool setToSurface)
        {
            var window = Create<BlackWindow>(area, hierarchyBuilder);
            // The parent surface must already be in GuidDictionary.LoadedSurfaces. Otherwise the
            // window is still made and registered, but no surface holds it.
            if (setToSurface && area.parent_guid != null && GuidDictionary.LoadedSurfaces.TryGetValue(area.parent_guid, out var surface))
                surface.BlackWindow = window;
            return window;
        }

        public GreenWindow LoadGreenWindow(CeramicArea area, HierarchyBuilder hierarchyBuilder)
        {
            var window = Create<GreenWindow>(area, hierarchyBuilder);
            // Attaches only when the parent guid names a black window this loader already made, so
            // black windows must load before green ones. Otherwise the window is still registered
            // for the hierarchy.
            if (area.parent_guid != null && _windows.TryGetValue(area.parent_guid, out var parent) && parent is BlackWindow black)
                black.AddGreenWindow(window);
            return window;
        }

        public YellowWindow LoadYellowWindow(CeramicArea area, HierarchyBuilder hierarchyBuilder)
        {
            var window = Create<YellowWindow>(area, hierarchyBuilder);
            // Same rule one level down: the parent must be a green window that is already loaded.
            if (area.parent_guid != null && _windows.TryGetValue(area.parent_guid, out var parent) && parent is GreenWindow green)
                green.AddYellowWindow(window);
            return window;
        }

        public Inset LoadInset(CeramicArea area, HierarchyBuilder hierarchyBuilder) => Create<Inset>(area, hierarchyBuilder);

        /// <summary>
        /// The window's outline is a copy of its named contour; its matrix is its local pose under
        /// the parent, already in Unity's axes.
        /// </summary>
        private T Create<T>(CeramicArea area, HierarchyBuilder hierarchyBuilder) where T : AbstractWindow
        {
            // If the storage field is unset, the shared instance is used.
            var storage = ObjectsStorage ?? CeramicObjectsStorage.Instance;
            var go = new GameObject(area.name ?? typeof(T).Name);
            go.AddComponent<MeshFilter>();
            var renderer = go.AddComponent<MeshRenderer>();
            if (area.material != null && storage.Materials.TryGetValue(area.material, out var material))
                renderer.sharedMaterial = material;
            var window = go.AddComponent<T>();
            window.Collider = go.AddComponent<MeshCollider>();
            // The outline comes from cliped_shape's contours, each passed through
            // Copier.CopyContour. A missing or unknown name leaves Polygon unset.
            if (area.cliped_shape != null && storage.Contours.TryGetValue(area.cliped_shape, out var contours))
                window.Polygon = new Polygon(contours.Select(Copier.CopyContour).ToList());
            if (area.matrix != null)
                go.transform.SetFromMatrix(area.matrix.ToUnityMatrix(CoordinateSystemOrientation.YUpLeftHanded));
            if (area.guid != null)
                _windows[area.guid] = window;
            // A guid that cannot be parsed becomes null, so HierarchyBuilder.Build can find that
            // parent only by id.
            hierarchyBuilder.RegisterObject(area.id, area.parent_id, ParseGuid(area.guid), ParseGuid(area.parent_guid), go);
            return window;
        }

        /// <summary>
        /// One object per row under the area the rows belong to, with a quad per tile cell.
        /// </summary>
        public void LoadTiles(string key, CeramicScene scene, HierarchyBuilder hierarchyBuilder)
        {
            var storage = ObjectsStorage ?? CeramicObjectsStorage.Instance;
            // key must be in scene.rows, since the dictionary indexer throws for a missing key.
            // The same key is parsed below as each row's parent guid.
            foreach (var row in scene.rows[key])
            {
                var rowGo = new GameObject("Row " + row.id);
                if (row.matrix != null)
                    rowGo.transform.SetFromMatrix(row.matrix.ToUnityMatrix(CoordinateSystemOrientation.YUpLeftHanded));
                // The row has no parent id, so Build can place it only under the object whose guid
                // equals key. If key does not parse as a guid, the row stays where it is.
                hierarchyBuilder.RegisterObject(row.id, null, null, ParseGuid(key), rowGo);
                foreach (var (tileKey, cells) in row.row_content ?? new Dictionary<string, CeramicCellCollection>())
                {
                    // If the scene has no tiles or the tile is unknown, an error is logged and
                    // those cells are skipped, but the row is kept.
                    if (scene.tiles == null || !scene.tiles.TryGetValue(tileKey, out var tile))
                    {
                        Debug.LogError($"Can't find tile {tileKey}.");
                        continue;
                    }
                    // Materials are looked up by the tile key. If none is found, the renderers get
                    // a null material.
                    storage.Materials.TryGetValue(tileKey, out var material);
                    foreach (var cell in cells)
                    {
                        var tileGo = new GameObject("Tile " + tile.name);
                        // Tiles are parented straight to the row rather than through the hierarchy
                        // builder, with the cell as the local position.
                        tileGo.transform.SetParent(rowGo.transform, false);
                        tileGo.transform.localPosition = cell.ToUnityVector2();
                        var rectangle = ContourUtils.CreateRectangle(new Vector2(tile.width, tile.height), Vector2.zero, ContourType.Lines, UVType.Tile, true);
                        // Each cell gets its own triangulated mesh, as wide and high as the tile.
                        tileGo.AddComponent<MeshFilter>().sharedMesh = new Polygon(new List<Contour> { rectangle }).Triangulate();
                        tileGo.AddComponent<MeshRenderer>().sharedMaterial = material;
                    }
                }
            }
        }

        /// <summary>
        /// Null, empty or malformed text gives null rather than throwing.
        /// </summary>
        internal static Guid? ParseGuid(string guid) => Guid.TryParse(guid, out var result) ? result : (Guid?)null;
    }

    public class CubemapLoader : MonoBehaviour
    {
        public static CubemapLoader Instance;
        public Cubemap Cubemap { get; private set; }

        private void Awake()
        {
            // The last CubemapLoader to run Awake becomes the shared one.
            Instance = this;
        }

        public void Load(CeramicEnvironment environment, CeramicObjectsStorage storage)
        {
            // Each load replaces the previous cubemap.
            Cubemap = environment.AsCubeMap(storage);
        }
    }
}
