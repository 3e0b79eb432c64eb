/*
 * Creates reflection probes: a planar probe for each mirror object, enabled by priority up to a
 * settings cap, and a box reflection probe for each room. Each planar probe is recorded in a
 * priority map and in two parallel lists that pair the mirror with its probe. When the scene
 * finishes building, these lists are walked to turn each probe toward the mirror's dominant
 * surface normal and fit its box to the mirror's vertices, and then the lists are emptied. Awake
 * must run before any load call, because it creates the collections these methods fill.
 */
using System;
using System.Collections.Generic;
using Garlarel.DataManagement;
using Garlarel.SceneManagement.DTOs;
using Garlarel.Utils;
using Garlarel.Utils.Extensions;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;

namespace Garlarel.SceneManagement.Loading
{
    public partial class CeramicReflectionLoader : MonoBehaviour
    {
        /// <summary>
        /// Thickness added to the probe box along its up axis, so a flat mirror whose bounds are
        /// zero tall still gets a box with volume.
        /// </summary>
        private const float planar_box_offset = 0.005f;
        /// <summary>
        /// Planar probes grouped by the priority passed at load time; ActivatePlanarReflections
        /// enables them in ascending priority order.
        /// </summary>
        private Dictionary<int, List<PlanarReflectionProbe>> _planarProbes;

        public CubmapRenderer CubmapRenderer;
        public CeramicSceneLoader CeramicSceneLoader;
        public Settings Settings;
        
        /// <summary>
        /// Mirror transforms and probe transforms share indices: entry i of _planars is the probe
        /// made for entry i of _mirrors.
        /// </summary>
        private List<Transform> _mirrors;
        private List<Transform> _planars;
        
        /// <summary>
        /// For each original object name, the last suffix handed out.
        /// </summary>
        private Dictionary<string, int> _names;
        
        /// <summary>
        /// Maps a VHash key to the first normal seen with that key, so area totals keyed by hash
        /// can be turned back into a vector.
        /// </summary>
        private Dictionary<float, Vector3> _hashTable;
        
        private void Awake()
        {
            _planarProbes = new Dictionary<int, List<PlanarReflectionProbe>>();
            _mirrors = new List<Transform>();
            _planars = new List<Transform>();
            _names = new Dictionary<string, int>();
            _hashTable = new Dictionary<float, Vector3>();
        }

        private void Start()
        {
            //Make reflective meshes to be aligned in space
            CeramicSceneLoader.Instance.SceneBuildedEvent += scene =>
            {
                // These lists are reused across mirrors and cleared for each one; only the
                // triangles of submesh 0 are read.
                var cachedVertices = new List<Vector3>(63000);
                var cachedTriangles = new List<int>(63000);
                var counter = new Dictionary<float, float>();

                for (var i = 0; i < _mirrors.Count; i++)
                {
                    var mesh = _mirrors[i].GetComponent<MeshFilter>().mesh;
                    counter.Clear();
                    cachedVertices.Clear();
                    cachedTriangles.Clear();
                    mesh.GetVertices(cachedVertices);
                    mesh.GetTriangles(cachedTriangles, 0);
                    for (var j = 0; j < cachedTriangles.Count; j += 3)
                    {
                        var v1 = cachedVertices[cachedTriangles[j + 0]];
                        var v2 = cachedVertices[cachedTriangles[j + 1]];
                        var v3 = cachedVertices[cachedTriangles[j + 2]];

                        var e1 = v2 - v1;
                        var e2 = v3 - v1;
                        var e3 = v3 - v2;

                        var a = e1.magnitude;
                        var b = e2.magnitude;
                        var c = e3.magnitude;

                        var p = (a + b + c) * 0.5f;

                        // The cross product is normalised, so triangles of any size are grouped
                        // by their direction alone.
                        var normal = Vector3.Cross(e1, e2).normalized;
                        var hash = VHash(normal);

                        // This is Heron's formula. For a 3-4-5 triangle, p is 6 and s is
                        // sqrt(6*3*2*1) = 6. Each triangle's area is added to the running total
                        // for its normal's hash.
                        var s = Mathf.Sqrt(p * (p - a) * (p - b) * (p - c));
                        counter[hash] = counter.ContainsKey(hash) ? counter[hash] + s : s;

                        if (!_hashTable.ContainsKey(hash))
                        {
                            _hashTable[hash] = normal;
                        }
                    }


                    // The normal with the largest summed area wins; starting from float.MinValue
                    // lets the first entry always take the lead.
                    var maxS = float.MinValue;
                    var bestNormal = Vector3.zero;
                    foreach (var pair in counter)
                    {
                        if (pair.Value > maxS)
                        {
                            maxS = pair.Value;
                            bestNormal = _hashTable[pair.Key];
                        }
                    }

                    // Mirrors whose chosen normal has a y component of -0.9 or less are left with
                    // the probe as it was set at load time.
                    if (Vector3.Dot(Vector3.up, bestNormal) <= -0.9f) continue;

                    // The probe is turned so its up axis points along the chosen normal. The
                    // mirror's scaled vertices are rotated back by the inverse rotation to measure
                    // their extent in the probe's frame.
                    var rot = Quaternion.FromToRotation(Vector3.up, bestNormal);
                    var invRot = Quaternion.Inverse(rot);
                    var planarReflection = _planars[i].GetComponent<PlanarReflectionProbe>();
                    var scale = _mirrors[i].transform.lossyScale;
                    _planars[i].localRotation *= rot;
                    var probeBounds = new Bounds(invRot * Vector3.Scale(cachedVertices[0], scale), Vector3.zero);
                    for (var j = 1; j < cachedVertices.Count; j++)
                    {
                        probeBounds.Encapsulate(invRot * Vector3.Scale(cachedVertices[j], scale));
                    }

                    // The measured size replaces the box set at load time, again thickened by
                    // planar_box_offset along up.
                    planarReflection.settings.influence.boxSize = probeBounds.size + Vector3.up * planar_box_offset;
                }
                
                // Only the lists and tables used by this pass are emptied; _planarProbes keeps
                // every probe for ActivatePlanarReflections.
                _mirrors.Clear();
                _planars.Clear();
                _names.Clear();
                _hashTable.Clear();
            };
        }

        private float VHash(Vector3 v)
        {
            // Combines the three components into one float with fixed weights. Different vectors
            // can share a key: (943, -324, 0) and the zero vector both give 0, and their areas are
            // then summed under a single normal.
            return v.x * 324 + v.y * 943 + v.z * 305;
        }

        public PlanarReflectionProbe LoadPlanarReflection(GameObject obj, int priority)
        {
            Bounds bound = obj.GetComponent<MeshFilter>().mesh.bounds;
            var go = new GameObject("PlanarProbe", typeof(PlanarReflectionLOD));
            var probe = go.AddComponent<PlanarReflectionProbe>();

            // Bounds of size (2, 0, 1) give a box of (2, 0.005, 1); the scene-built handler in
            // Start recomputes this box from the vertices.
            Vector3 scaledSize = (bound.size + (Vector3.up * planar_box_offset));
            probe.settings.influence.boxSize = scaledSize;
            probe.mode = ProbeSettings.Mode.Realtime;
            probe.realtimeMode = ProbeSettings.RealtimeMode.EveryFrame;

            ConfigureHDReflection(probe);
            
            // Mesh bounds are in the object's local space, so the probe is parented without
            // keeping its world pose and placed at the bounds center in local coordinates.
            go.transform.SetParent(obj.transform, false);
            go.transform.localPosition = bound.center;

            // Probes with the same priority share one list, kept in load order.
            if (!_planarProbes.ContainsKey(priority))
            {
                _planarProbes.Add(priority, new List<PlanarReflectionProbe>());
            }

            _planarProbes[priority].Add(probe);
            
            _mirrors.Add(obj.transform);
            _planars.Add(probe.transform);

            // The first object with a given name gets suffix 0, and later ones get 1, 2 and so on.
            // The key is the name before renaming, so two objects called Mirror become Mirror_0
            // and Mirror_1.
            _names[obj.name] = _names.ContainsKey(obj.name) ? _names[obj.name] + 1 : 0;
            obj.name = $"{obj.name}_{_names[obj.name]}";

            return probe;
        }

        public void ActivatePlanarReflections()
        {
            // Probes beyond the cap stay in place but are disabled. With a cap of 2 and priorities
            // 0: [A] and 1: [B, C], A and B are enabled and C is not.
            var maxPlanarReflections = Settings.MaxPlanarReflectionsCount;
            var priorities = new List<int>(_planarProbes.Keys);
            priorities.Sort();
            var reflectionsCount = 0;
            foreach (var priority in priorities)
            {
                for (int i = 0; i < _planarProbes[priority].Count; i++)
                {
                    var planarProbe = _planarProbes[priority][i];
                    planarProbe.enabled = reflectionsCount < maxPlanarReflections;
                    // Each call multiplies the box size by the probe's lossy scale, so calling
                    // this method twice scales the box twice.
                    planarProbe.settings.influence.boxSize = Vector3.Scale(planarProbe.settings.influence.boxSize, planarProbe.transform.lossyScale);
                    reflectionsCount++;
                }
            }

        }

        public void LoadVolumeReflection(CeramicRoom ceramicRoom)
        {
            if (ceramicRoom == null)
            {
                throw new ArgumentNullException(nameof(ceramicRoom));
            }
            // Rooms without a matrix or a local bounding box get no probe.
            if (ceramicRoom.matrix == null || ceramicRoom.local_aabb == null)
            {
                return;
            }
            var go = new GameObject("ReflectionProbe");
            var reflection = go.AddComponent<ReflectionProbe>();
            reflection.transform.SetFromMatrix(ceramicRoom.matrix.ToUnityMatrix(CoordinateSystemOrientation.ZUpRightHanded));
            //добавляем смещение, чтобы центр локального бокса был перемещен в центр комнаты
            reflection.transform.Translate(ceramicRoom.local_aabb.ToUnityBounds().center);
            // The shared scene offset is subtracted after placement, in world space, as the
            // cubemap renderer's position below is.
            reflection.transform.Translate(-SceneLoader.SceneOffset, Space.World);
            
            if (GraphicsSettings.renderPipelineAsset is HDRenderPipelineAsset)
            {
                var hdReflection = go.AddComponent<HDAdditionalReflectionData>();
                hdReflection.mode = ProbeSettings.Mode.Realtime;
                hdReflection.realtimeMode = ProbeSettings.RealtimeMode.OnDemand;
                // The HDRP box is the room size plus 3.02 on each axis: a 4 x 2.7 x 5 room gives
                // 7.02 x 5.72 x 8.02. The probe renders once, on demand.
                hdReflection.influenceVolume.boxSize = ceramicRoom.local_aabb.ToUnityBounds().size + Vector3.one * 3 + Vector3.one * 0.02f;
                ConfigureHDReflection(hdReflection);
                hdReflection.RequestRenderNextUpdate();
            }
            else
            {
                // Outside HDRP the probe uses a custom cubemap rendered by CubmapRenderer. The
                // renderer is first moved to the room's world bounds center minus the scene
                // offset, and ReflectionUpdater receives both references.
                reflection.mode = ReflectionProbeMode.Custom;
                reflection.refreshMode = ReflectionProbeRefreshMode.ViaScripting;
                reflection.size = ceramicRoom.local_aabb.ToUnityBounds().size + Vector3.one*0.02f;
                reflection.resolution = 1024;
                reflection.hdr = false;
                reflection.farClipPlane = 100;
                reflection.nearClipPlane = 0.01f;
                reflection.cullingMask = Camera.main.cullingMask;
                reflection.timeSlicingMode = ReflectionProbeTimeSlicingMode.NoTimeSlicing;
                var reflUpdater = go.gameObject.AddComponent<ReflectionUpdater>();
                reflUpdater.CubmapRenderer = CubmapRenderer;
                reflUpdater.CeramicSceneLoader = CeramicSceneLoader;
                CubmapRenderer.transform.position = ceramicRoom.world_aabb.ToUnityBounds().center - SceneLoader.SceneOffset;
                reflection.customBakedTexture = CubmapRenderer.Render();
            }
        }
    }
}
