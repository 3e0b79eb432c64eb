/*
 * Builds a GameObject hierarchy for one scene object: a root, one child per sub-mesh, and one
 * renderer child per Unity mesh. Each renderer child gets shadow settings, a material and optional
 * colliders. Meshes come from ObjectsStorage by mesh name. The per-slot material name selects two
 * things: the scene material record, which drives emission lights and the surface offset, and the
 * Unity material kept in ObjectsStorage. The object's matrix is applied to the root last, so every
 * child built earlier moves with it.
 */
using System.Collections.Generic;
using Garlarel.DataManagement;
using Garlarel.SceneManagement.DTOs;
using Garlarel.Utils;
using Garlarel.Utils.Extensions;
using SceneSelection;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;
using Debug = UnityEngine.Debug;

namespace Garlarel.SceneManagement.Loading
{
    public class CeramicObjectLoader : MonoBehaviour
    {
        public CeramicObjectsStorage ObjectsStorage;
        public Settings Settings;
        public CeramicLightLoader LightLoader;
        public CeramicReflectionLoader ReflectionLoader;

        public GameObject Load(CeramicObject ceramicObj, Dictionary<string, CeramicMaterial> materials)
        {
            if (ceramicObj == null)
            {
                throw new System.ArgumentNullException(nameof(ceramicObj));
            }
            var gameObject = new GameObject(ceramicObj.name);

            if (ceramicObj.mesh != null)
            {
                // A mesh that failed to load is stored as null and counts as missing.
                if (!ObjectsStorage.Meshes.TryGetValue(ceramicObj.mesh, out var multiMesh) || multiMesh == null)
                {
                    Debug.LogError($"Can't find mesh {ceramicObj.mesh}.");
                    // An unknown mesh name makes the method drop the object made for it and
                    // return null instead of a GameObject, so callers must handle null.
                    Destroy(gameObject);
                    return null;
                }

                foreach (var subMesh in multiMesh)
                {
                    string materialName = null;

                    // The sub-mesh's MaterialIndex selects a slot in the object's material name
                    // list. An index of -1, or one past the end of the list, leaves materialName
                    // null, which later selects an error material.
                    if (ceramicObj.materials != null && subMesh.MaterialIndex >= 0 &&
                        subMesh.MaterialIndex < ceramicObj.materials.Length)
                    {
                        materialName = ceramicObj.materials[subMesh.MaterialIndex];
                    }

                    CeramicMaterial material = null;
                    // A missing scene material is only logged. The material stays null, so
                    // emission lights and the tile offset are skipped, while the Unity material is
                    // still looked up separately below.
                    if (materialName != null && materials != null && !materials.TryGetValue(materialName, out material))
                    {
                        Debug.LogError($"Material {materialName} not found.");
                    }

                    var meshes = subMesh.Meshes;
                    if (meshes != null)
                    {
                        var submodelObject = new GameObject(ceramicObj.name + " subMesh");
                        submodelObject.transform.SetParent(gameObject.transform, false);
                        foreach (var mesh in meshes)
                        {
                            var meshObj = new GameObject(ceramicObj.name + " meshPart");
                            meshObj.transform.SetParent(submodelObject.transform, false);
                            var mr = meshObj.AddComponent<MeshRenderer>();
                            var mf = meshObj.AddComponent<MeshFilter>();
                            mf.sharedMesh = mesh;
                            // Only objects whose class equals the auto-light source string have
                            // shadows turned off; every other part casts shadows.
                            mr.shadowCastingMode = isShadowCaster(ceramicObj)
                                ? ShadowCastingMode.On
                                : ShadowCastingMode.Off;

                            if (material != null)
                            {
                                // Every mesh part with an emissive material gets its own light, so
                                // a sub-mesh split into three meshes yields three lights.
                                if (Settings.UseEmissionsAsLights && material.pbr_emission > 0)
                                {
                                    var emissionIntensity = material.pbr_emission;

                                    var emissionLight = LightLoader.CreateLight();
                                    emissionLight.name = "Emission light";
                                    // The light keeps its world pose when parented and is then
                                    // moved to the part's bounds center. Because the root's matrix
                                    // is applied only at the end, the light follows the root as a
                                    // child.
                                    emissionLight.transform.SetParent(meshObj.transform);
                                    emissionLight.intensity = emissionIntensity;

                                    if (emissionLight.TryGetComponent<LightSelectable>(out var emissionSelectable))
                                    {
                                        emissionSelectable.MaxIntencity = emissionIntensity;
                                    }

                                    var bounds = mr.GetBoundsIncludingChildren();
                                    emissionLight.transform.position = bounds.center;

                                    if (GraphicsSettings.renderPipelineAsset is HDRenderPipelineAsset)
                                    {
                                        var hdCompForEmission = emissionLight.GetComponent<HDAdditionalLightData>();
                                        hdCompForEmission.EnableShadows(false);
                                        hdCompForEmission.shapeRadius = 1;
                                        //light influence radius                                  
                                        hdCompForEmission.range = 3;
                                        //choosing here unit gives more control because it is independent from light type
                                        hdCompForEmission.lightUnit = LightUnit.Lumen;
                                        // On HDRP the intensity is set again, in lumens, at a
                                        // quarter of the emission. For example, a pbr_emission of
                                        // 8 gives 2 lumens, replacing the value set on the light
                                        // above.
                                        hdCompForEmission.intensity = emissionIntensity * 0.25f;
                                    }

                                }

                                // When bit 1 of the flags is set, the part is moved by
                                // TileSurfaceZOffset along its up direction.
                                if ((material.flags & 1) == 1)
                                {
                                    meshObj.transform.Translate(meshObj.transform.up * Settings.TileSurfaceZOffset);
                                }

                            }

                            Material meshMaterial;

                            // A MaterialIndex of -1 gets the error model material. A null name, or
                            // a name absent from ObjectsStorage.Materials, gets the general error
                            // material, and each of these two cases is logged.
                            if (subMesh.MaterialIndex == -1)
                            {
                                meshMaterial = Settings.PresetPool.ErrorModelMaterial;
                            }
                            else if (materialName == null)
                            {
                                Debug.LogError($"Can't extract material from mesh.", this.gameObject);
                                meshMaterial = Settings.PresetPool.ErrorMaterial;
                            }
                            else if (!ObjectsStorage.Materials.TryGetValue(materialName, out meshMaterial))
                            {
                                Debug.LogError($"Material {materialName} not found.", this.gameObject);
                                meshMaterial = Settings.PresetPool.ErrorMaterial;
                            }

                            mr.sharedMaterial = meshMaterial;

                            if (Settings.AddObjectColliders)
                            {
                                var mc = meshObj.AddComponent<MeshCollider>();
                                // The collider uses the filter's mesh. Convex mode is switched on
                                // only when settings allow it and the mesh has fewer than 256
                                // vertices; all other colliders stay non-convex.
                                mc.sharedMesh = mf.mesh;
                                if (Settings.UseConvexColliders && mc.sharedMesh.vertexCount < 256)
                                {
                                    mc.convex = true;
                                }
                            }
                        }
                    }
                }
            }

            // The stored matrix is converted from a Z-up right-handed system before it is applied
            // to the root.
            gameObject.transform.SetFromMatrix(ceramicObj.matrix.ToUnityMatrix(CoordinateSystemOrientation.ZUpRightHanded));
            return gameObject;
        }

        static bool isShadowCaster(CeramicObject ceramicObj)
        {
            return ceramicObj.@class != "tGlObj_autoLights_src";
        }
    }
}
