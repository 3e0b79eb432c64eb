/*
 * Loads every outline, texture and mesh that a ceramic scene refers to through the current
 * IDataProvider, caches them in dictionaries keyed by name, and then builds one Unity material per
 * scene material. Init must supply the provider before PreloadResourcesAsync runs.
 * PreloadResourcesAsync starts all loads at once and groups them so the progress notifier advances
 * once per scene item. It waits for every load and only then creates the materials. Each loader
 * records its full path in a shared request set before its first await, and failed reads are
 * logged and replaced by fallbacks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Garlarel.Exceptions;
using Garlarel.SceneManagement.Loading;
using Garlarel.SceneManagement.DTOs;
using Garlarel.UI;
using Garlarel.Utils;
using Garlarel.Utils.Extensions;
using UnityEngine;
using UnityEngine.Networking;
using Object = UnityEngine.Object;

namespace Garlarel.DataManagement
{
    public class CeramicObjectsStorage : MonoBehaviour, IResourceStorage
    {
        /// <summary>
        /// Set by each Awake, so it points at the storage that woke most recently.
        /// </summary>
        public static CeramicObjectsStorage Instance;

        private IDataProvider _dataProvider;

        /// <summary>
        /// Full paths requested since the last Clear; each loader checks and fills it synchronously
        /// before its first await, so duplicate references in one preload skip a second read.
        /// </summary>
        private HashSet<string> _requestedResources;
        private int _memoryAllocated;

        /// <summary>
        /// Keyed by the name as written in the scene, not by full path.
        /// </summary>
        private Dictionary<string, List<Contour>> _contours;
        private Dictionary<string, Texture> _textures;
        private Dictionary<string, Material> _materials;
        /// <summary>
        /// A mesh that failed to load is stored here as null under its name.
        /// </summary>
        private Dictionary<string, List<CeramicMultiMesh>> _meshes;

        public IReadOnlyDictionary<string, List<Contour>> Contours => _contours;
        public IReadOnlyDictionary<string, Texture> Textures => _textures;
        public IReadOnlyDictionary<string, Material> Materials => _materials;
        public IReadOnlyDictionary<string, List<CeramicMultiMesh>> Meshes => _meshes;

        /// <summary>
        /// Must be set before preloading, because the load methods call these loaders directly.
        /// </summary>
        public CeramicContourLoader ContourLoader;
        public CeramicMeshLoader MeshLoader;
        public TextureLoader TextureLoader;

        /// <summary>
        /// Supplies the fallback textures and the material presets.
        /// </summary>
        public Settings Settings;

        public IDataProvider DataProvider => _dataProvider;


        private void Awake()
        {
            Instance = this;

            _contours = new Dictionary<string, List<Contour>>();
            _textures = new Dictionary<string, Texture>();
            _materials = new Dictionary<string, Material>();
            _meshes = new Dictionary<string, List<CeramicMultiMesh>>();

            _requestedResources = new HashSet<string>();
        }

        /// <summary>
        /// Must be called before PreloadResourcesAsync, because every loader reads its stream
        /// through this provider.
        /// </summary>
        public void Init(IDataProvider dataProvider)
        {
            _dataProvider = dataProvider;
        }

        /// <summary>
        /// Resets only the request set; the cached dictionaries keep their entries, so a name
        /// loaded earlier is still refused by the ContainsKey checks, with an error log.
        /// </summary>
        public void Clear()
        {
            _requestedResources = new HashSet<string>();
        }


        /// <summary>
        /// Textures and materials are destroyed with asset destruction allowed, then the
        /// dictionaries are emptied; meshes are only removed from their dictionary.
        /// </summary>
        private void OnDestroy()
        {
            Clear();

            foreach (var texture in _textures.Values)
            {
                DestroyImmediate(texture, true);
            }

            foreach (var material in _materials.Values)
            {
                DestroyImmediate(material, true);
            }

            _materials.Clear();
            _textures.Clear();
            _meshes.Clear();
        }

        /// <summary>
        /// The returned task completes only after all loads and material creation are done. An
        /// exception other than the caught network and loader exceptions faults this task through
        /// Task.WhenAll.
        /// </summary>
        public async Task PreloadResourcesAsync(string resourcePath, CeramicScene ceramicScene, ProgressNotifier progressNotifier = null)
        {
            var startTime = DateTime.Now;

            #region Count tasks

            // count is the progress denominator; for example 2 areas, 3 tiles and 1 material give
            // 2 + 3 + 1 * 5 = 10, so each finished group adds 0.1 to the progress.
            var count = 0;

            if (ceramicScene.areas != null)
            {
                count += ceramicScene.areas.Length;
            }

            if (ceramicScene.tiles != null)
            {
                count += ceramicScene.tiles.Count;
            }

            if (ceramicScene.boxes != null)
            {
                count += ceramicScene.boxes.Length;
            }

            if (ceramicScene.surfaces != null)
            {
                count += ceramicScene.surfaces.Length;
            }

            if (ceramicScene.materials != null)
            {
                count += ceramicScene.materials.Count * 5;
            }

            if (ceramicScene.objects != null)
            {
                count += ceramicScene.objects.Length;
            }

            // Boxed so that the completion step of every group increments one shared counter.
            var currentCount = new MutableBox<int>(0);

            #endregion

            var tasks = new List<Task>();

            #region Create Tasks

            if (ceramicScene.areas != null)
            {
                foreach (var ceramicArea in ceramicScene.areas)
                {
                    // Both calls start here, before AtomicTask runs: the area's own shape and its
                    // clipped shape. A shape named twice is found either already cached or already
                    // in the request set, and adds no second entry.
                    tasks.AddRange(AtomicTask(progressNotifier, count, currentCount,
                        ceramicArea.shape == null ? Task.CompletedTask : LoadContoursAsync(resourcePath, ceramicArea.shape),
                        ceramicArea.cliped_shape == null ? Task.CompletedTask : LoadContoursAsync(resourcePath, ceramicArea.cliped_shape)
                    ));
                }
            }

            if (ceramicScene.tiles != null)
            {
                foreach (var (key, ceramicArea) in ceramicScene.tiles)
                {
                    tasks.AddRange(AtomicTask(progressNotifier, count, currentCount,
                        ceramicArea.shape == null ? Task.CompletedTask : LoadContoursAsync(resourcePath, ceramicArea.shape)
                    ));
                }
            }

            if (ceramicScene.boxes != null)
            {
                foreach (var ceramicBox in ceramicScene.boxes)
                {
                    tasks.AddRange(AtomicTask(progressNotifier, count, currentCount,
                        ceramicBox.shape == null ? Task.CompletedTask : LoadContoursAsync(resourcePath, ceramicBox.shape)
                    ));
                }
            }

            if (ceramicScene.surfaces != null)
            {
                foreach (var ceramicSurface in ceramicScene.surfaces)
                {
                    tasks.AddRange(AtomicTask(progressNotifier, count, currentCount,
                        ceramicSurface.shape == null ? Task.CompletedTask : LoadContoursAsync(resourcePath, ceramicSurface.shape)
                    ));
                }
            }

            if (ceramicScene.materials != null)
            {
                foreach (var ceramicMaterial in ceramicScene.materials.Values)
                {
                    // One group per material and one per sub-material, each waiting on its three
                    // texture slots.
                    tasks.AddRange(AtomicTask(progressNotifier, count, currentCount, LoadMaterialDependencies(resourcePath, ceramicMaterial)));

                    foreach (var (key, subMat) in ceramicMaterial.SubMaterials)
                    {
                        tasks.AddRange(AtomicTask(progressNotifier, count, currentCount, LoadMaterialDependencies(resourcePath, subMat)));
                    }
                }
            }

            if (ceramicScene.objects != null)
            {
                foreach (var ceramicObject in ceramicScene.objects)
                {
                    tasks.AddRange(AtomicTask(progressNotifier, count, currentCount,
                        ceramicObject.mesh == null ? Task.CompletedTask : LoadMeshesAsync(resourcePath, ceramicObject.mesh)
                    ));
                }
            }

            if (ceramicScene.environment != null)
            {
                // Cubemap images load as albedo textures, so a failed image falls back to the
                // error texture.
                foreach (string image in ceramicScene.environment.cubemap_images)
                {
                    tasks.AddRange(AtomicTask(progressNotifier, count, currentCount, LoadTextureAsync(resourcePath, image, TextureType.Albedo)));
                }
            }

            #endregion

            // All loads and their progress tasks must finish before the materials are built below.
            await Task.WhenAll(tasks);



            // Materials are built only now so that every texture load has completed before this
            // storage is passed to ToUnityMaterial.
            if (ceramicScene.materials != null)
            {
                foreach (var (name, ceramicMaterial) in ceramicScene.materials)
                {
                    LoadMaterial(name, ceramicMaterial, ceramicScene.environment);
                }
            }


            var timeInBetween = DateTime.Now - startTime;
            Debug.Log($"Resources preloaded in {timeInBetween}", gameObject);
        }

        /// <summary>
        /// Yields the given subtasks, which are already running, and then one more task that waits
        /// for all of them, adds 1/count to the progress and increments the shared counter. With
        /// count 10, the third group to finish shows "Preloading resources 3/10". AddRange
        /// enumerates the iterator at once, so the progress task starts as soon as the group is
        /// added.
        /// </summary>
        private IEnumerable<Task> AtomicTask(ProgressNotifier progressNotifier, int count, MutableBox<int> currentCount, params Task[] subtasks)
        {
            foreach (var subtask in subtasks)
            {
                yield return subtask;
            }

            yield return NotifyWhenDone();

            async Task NotifyWhenDone()
            {
                await Task.WhenAll(subtasks);
                progressNotifier?.UpdateProgress(1f / count);
                currentCount.Value++;
                progressNotifier?.UpdateText($"Preloading resources {currentCount.Value}/{count}");
            }
        }

        /// <summary>
        /// A null material or a null map gives a completed task in that slot; the weights map loads
        /// as albedo, so it falls back to the error texture.
        /// </summary>
        private Task[] LoadMaterialDependencies(string resourcePath, CeramicMaterial ceramicMaterial)
        {
            return new Task[]
            {
                ceramicMaterial?.albedoMap is null ? Task.CompletedTask: LoadTextureAsync(resourcePath, ceramicMaterial.albedoMap.filename, TextureType.Albedo),
                ceramicMaterial?.bumpMap is null ? Task.CompletedTask: LoadTextureAsync(resourcePath, ceramicMaterial.bumpMap.filename, TextureType.Normal),
                ceramicMaterial?.WeightsMap is null ? Task.CompletedTask: LoadTextureAsync(resourcePath, ceramicMaterial.WeightsMap.filename, TextureType.Albedo)
            };
        }

        /// <summary>
        /// Null names and names already present are logged and skipped, so only the first
        /// definition of a name is built.
        /// </summary>
        private void LoadMaterial(string name, CeramicMaterial ceramicMaterial, CeramicEnvironment environment)
        {
            if (name == null)
            {
                Debug.LogError($"Material name is null");
                return;
            }

            if (_materials.ContainsKey(name))
            {
                Debug.LogError($"Material with name \"{name}\" already loaded.", gameObject);
                return;
            }

            var material = ceramicMaterial.ToUnityMaterial(name, Settings.PresetPool, this, Settings.HandleMultiMaterials, environment);
            _materials.Add(name, material);
        }

        /// <summary>
        /// Stores the parsed contours under name; a read or parse failure is logged and replaced by
        /// a single unit rectangle at the origin, so later lookups by name still find an entry.
        /// </summary>
        private async Task LoadContoursAsync(string resourcePath, string name)
        {
            if (_contours.ContainsKey(name))
            {
                Debug.LogError($"Contour with name \"{name}\" already loaded.", gameObject);
                return;
            }

            var fullPath = Path.Combine(resourcePath, name);
            if (_requestedResources.Contains(fullPath))
            {
                // Adds nothing here; the call that first requested this path adds the entry.
                return;
            }

            _requestedResources.Add(fullPath);

            List<Contour> contours;
            try
            {
                using (var stream = await _dataProvider.GetStreamAsync(fullPath))
                {
                    contours = ContourLoader.Load(stream);
                }
            }
            catch (Exception e) when (e is NetworkException or CeramicContourLoadingException)
            {
                Debug.LogException(e, gameObject);

                contours = new List<Contour>
                {
                    ContourUtils.CreateRectangle(Vector2.one, Vector2.zero, ContourType.Lines, UVType.Tile, true)
                };
            }

            _contours.Add(name, contours);
        }

        /// <summary>
        /// A null path or name is logged and skipped. On failure, an albedo texture falls back to
        /// the preset error texture, and a normal map or any other type falls back to the preset
        /// default normal map, stored under the same name.
        /// </summary>
        private async Task LoadTextureAsync(string resourcePath, string name, TextureType type)
        {
            if (name == null || resourcePath == null)
            {
                Debug.LogError("Texture name = null");
                return;
            }

            if (_textures.ContainsKey(name))
            {
                Debug.LogError($"Texture with name \"{name}\" already loaded.", gameObject);
                return;
            }

            var fullPath = Path.Combine(resourcePath, name);
            if (_requestedResources.Contains(fullPath))
            {
                return;
            }

            _requestedResources.Add(fullPath);

            Texture2D texture;
            try
            {
                using (var stream = await _dataProvider.GetStreamAsync(fullPath))
                {
                    texture = TextureLoader.Load(stream, type);
                }
            }
            catch (Exception e) when (e is NetworkException or TextureLoadingException)
            {
                Debug.LogException(e, gameObject);

                switch (type)
                {
                    case TextureType.Albedo:
                        texture = Settings.PresetPool.ErrorTexture;
                        break;
                    case TextureType.Normal:
                    default:
                        texture = Settings.PresetPool.DefaultNormalMap;
                        break;
                }
            }

            _textures.Add(name, texture);
        }

        private async Task LoadMeshesAsync(string resourcePath, string name)
        {
            if (_meshes.ContainsKey(name))
            {
                Debug.LogError($"Mesh with name \"{name}\" already loaded.", gameObject);
                return;
            }

            // Only the file-name part is joined to resourcePath, while the cache key keeps the
            // full name: "models/chair.obj" is read from resourcePath/chair.obj but stored under
            // "models/chair.obj". Two names with the same file name share one request-set entry,
            // so only the first is read.
            var fileName = Path.GetFileName(name);
            var fullPath = Path.Combine(resourcePath, fileName);

            if (_requestedResources.Contains(fullPath))
            {
                return;
            }

            _requestedResources.Add(fullPath);

            List<CeramicMultiMesh> ceramicMultiMesh;
            try
            {
                using (var stream = await _dataProvider.GetStreamAsync(fullPath))
                {
                    ceramicMultiMesh = MeshLoader.Load(stream);
                }
            }
            catch (Exception e) when (e is NetworkException or CeramicMeshLoadingException)
            {
                Debug.LogException(e, gameObject);
                // A failed mesh stores null rather than a placeholder, so readers of Meshes must
                // handle a null list.
                ceramicMultiMesh = null;
            }

            _meshes.Add(name, ceramicMultiMesh);
        }
    }
}
