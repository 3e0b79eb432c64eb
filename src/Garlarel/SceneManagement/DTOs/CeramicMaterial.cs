/*
 * Converts a deserialized material description into a Unity Material for the active render
 * pipeline. ToUnityMaterial picks a preset from the PresetPool by pipeline, by transparency and by
 * how many nested layers (Material0 to Material3) are present, then clones it. It hands the data
 * to ConfigureHDMaterial or ConfigureLitMaterial to set colour, metalness, smoothness, texture and
 * tiling properties. It then adjusts base-colour alpha, refraction index and emission on the
 * clone. Texture files are matched by bare file name against the textures already held in
 * CeramicObjectsStorage, so that storage must be filled before conversion.
 */
using ProceduralToolkit;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Garlarel.DataManagement;
using Garlarel.Utils;
using Garlarel.UnityWrappers;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;
using UnityEngine.Rendering.Universal;
using Newtonsoft.Json;

namespace Garlarel.SceneManagement.DTOs
{
    public class CeramicMaterial
    {
        public int flags;
        public CeramicColor albedoColor;
        public CeramicMapInfo albedoMap;
        public CeramicMapInfo bumpMap;
        public CeramicTextureTransform texTransform;
        public float reflectionLevel;
        public float pbr_opacity;
        public float pbr_emission;
        public CeramicColor pbr_emission_color;
        public float pbr_metalness;
        public float pbr_base;
        public CeramicColor pbr_base_color;
        public float pbr_specular;
        public CeramicColor pbr_specular_color;
        public float pbr_roughness;
        public float pbr_specular_ior;
        public float pbr_transmittance;
        public CeramicColor pbr_transmittance_color;
        public float pbr_transmittance_depth;
        public float pbr_thin_film_thickness;
        public float pbr_thin_film_ior;
        /// <summary>
        /// Each layer arrives under a JSON key containing a space, such as "Material 0". It is a
        /// dictionary whose first key is read as the layer's type and whose first value is the
        /// layer's own material data; a null dictionary means the layer is absent.
        /// </summary>
        [JsonProperty(PropertyName = "Material 0")]
        public Dictionary<string, CeramicMaterial> Material0;
        [JsonProperty(PropertyName = "Material 1")]
        public Dictionary<string, CeramicMaterial> Material1;
        [JsonProperty(PropertyName = "Material 2")]
        public Dictionary<string, CeramicMaterial> Material2;
        [JsonProperty(PropertyName = "Material 3")]
        public Dictionary<string, CeramicMaterial> Material3;
        /// <summary>
        /// Its file name is looked up to get the texture that drives blending between layers when
        /// multi-material handling is on.
        /// </summary>
        public CeramicMapInfo WeightsMap;

        /// <summary>
        /// Always returns four entries in layer order, rebuilt on each access; an absent layer
        /// contributes (null, null), so callers can index by layer number but must skip null data.
        /// </summary>
        public List<(string materialType, CeramicMaterial materialData)> SubMaterials
        {
            get
            {
                List<(string, CeramicMaterial)> list = new List<(string, CeramicMaterial)>();
                list.Add((Material0?.Keys.FirstOrDefault(), Material0?.Values.FirstOrDefault()));
                list.Add((Material1?.Keys.FirstOrDefault(), Material1?.Values.FirstOrDefault()));
                list.Add((Material2?.Keys.FirstOrDefault(), Material2?.Values.FirstOrDefault()));
                list.Add((Material3?.Keys.FirstOrDefault(), Material3?.Values.FirstOrDefault()));
                return list;
            }
        }

        public Material ToUnityMaterial(string name, PresetPool presetPool, CeramicObjectsStorage objectsStorage, bool handleMultiMaterials, CeramicEnvironment environment)
        {
            Material result;
            if (GraphicsSettings.renderPipelineAsset is HDRenderPipelineAsset)
            {
                Material presetMaterial;
                // Transparency decides the preset only when there are no layers; otherwise the
                // highest present layer wins. Example: Material0 and Material1 set with opacity
                // 0.5 gives Layered2DoubleSided, Material0 alone gives Default, and no layers with
                // full opacity gives DoubleSided.
                if ((pbr_opacity < 1 || pbr_transmittance > 0) && Material0 == null)
                    presetMaterial = presetPool.Transparent;
                else if (Material3 != null)
                    presetMaterial = presetPool.Layered4DoubleSided;
                else if (Material2 != null)
                    presetMaterial = presetPool.Layered3DoubleSided;
                else if (Material1 != null)
                    presetMaterial = presetPool.Layered2DoubleSided;
                else if (Material0 == null)
                    presetMaterial = presetPool.DoubleSided;
                else
                    presetMaterial = presetPool.Default;

                // A missing preset ends the conversion with null, so callers have to handle a null
                // material.
                if (presetMaterial == null)
                {
                    Debug.Log($"Can\'t get material.");
                    return null;
                }

                // Cloning keeps the shared preset untouched; every later property write goes to
                // this copy.
                result = new Material(presetMaterial) { name = name };

                if (handleMultiMaterials)
                {
                    if (Material0 != null)
                    {
                        // The layered preset is set to four layers. currId advances only past
                        // non-null sub-materials and becomes the property suffix, so the second
                        // configured layer writes its own data to _BaseColor1, _Metallic1 and so on.
                        result.SetFloat("_LayerCount", 4);
                        var currId = 0;
                        foreach (var (_, ceramicMaterial) in SubMaterials)
                        {
                            if (ceramicMaterial != null)
                            {
                                ConfigureHDMaterial(result, ceramicMaterial, objectsStorage, currId);
                                currId++;
                            }
                        }

                        // Path.GetFileName drops any folder part, so "maps/w.png" is looked up as
                        // "w.png"; a missing texture is logged and the layer mask stays as the
                        // preset had it, as it does when there is no weights map.
                        if (WeightsMap != null)
                        {
                            var fName = Path.GetFileName(WeightsMap.filename);
                            if (objectsStorage.Textures.TryGetValue(fName, out var weights))
                                result.SetTexture("_LayerMaskMap", weights);
                            else
                                Debug.LogError($"Can\'t find texture {fName}.");
                        }
                    }
                    else
                    {
                        ConfigureHDMaterial(result, this, objectsStorage);
                    }
                }
                else
                {
                    // With multi-material handling off, only the first layer's data is used,
                    // written to unsuffixed properties.
                    if (Material0 != null)
                        ConfigureHDMaterial(result, SubMaterials[0].materialData, objectsStorage);
                    else
                        ConfigureHDMaterial(result, this, objectsStorage);
                }
            }
            else
            {
                // Outside HDRP only two presets are used, and requesting multi-material handling
                // throws after the clone is made.
                if ((pbr_opacity < 1 || pbr_transmittance > 0) && Material0 == null)
                    result = new Material(presetPool.Transparent) { name = name };
                else
                    result = new Material(presetPool.Default) { name = name };

                if (handleMultiMaterials)
                    throw new NotImplementedException("Multi material support not implemented");

                if (Material0 != null)
                    ConfigureLitMaterial(result, SubMaterials[0].materialData, objectsStorage);
                else
                    ConfigureLitMaterial(result, this, objectsStorage);
            }

            if (GraphicsSettings.renderPipelineAsset is UniversalRenderPipelineAsset
                || GraphicsSettings.renderPipelineAsset is HDRenderPipelineAsset)
            {
                // Opacity takes precedence over transmittance, and the factor multiplies whatever
                // alpha the configure step left. Opacity 0.1 is raised to 0.2, and transmittance
                // 0.9 is capped at 0.8 to give alpha 1 - 0.8 = 0.2, so neither case goes below
                // 0.2.
                if (result.HasProperty("_BaseColor"))
                {
                    if (pbr_opacity < 1)
                    {
                        var alpha = Mathf.Max(pbr_opacity, 0.2f); //clip opacity
                        result.SetColor("_BaseColor", result.GetColor("_BaseColor") * new Color(1, 1, 1, alpha));
                        result.SetFloat("_Ior", pbr_specular_ior);
                    }
                    else if (pbr_transmittance > 0)
                    {
                        var alpha = Mathf.Min(pbr_transmittance, 0.8f); //clip transmittance
                        result.SetColor("_BaseColor", result.GetColor("_BaseColor") * new Color(1, 1, 1, 1 - alpha));
                        result.SetFloat("_Ior", pbr_specular_ior);
                    }
                }

                // Emission colour is set only when given, while intensity is always written from
                // pbr_emission; base-colour alpha is then scaled by 0.99.
                if (pbr_emission > 0)
                {
                    if (pbr_emission_color != null)
                        result.SetColor("_EmissiveColor", pbr_emission_color.ToUnityColor());
                    
                    result.SetFloat("_EmissiveIntensity", pbr_emission);
                    result.SetColor("_BaseColor", result.GetColor("_BaseColor") * new Color(1, 1, 1, 0.99f));
                }
            }
            else
            {
                // Here the raw opacity or 1 - transmittance is used without clamping. Emission
                // intensity is folded into the emissive colour, so colour (1, 0.5, 0) at intensity
                // 2 gives RGB (2, 1, 0).
                if (result.HasProperty("_Color"))
                {
                    if (pbr_opacity < 1)
                        result.SetColor("_Color", result.GetColor("_Color") * new Color(1, 1, 1, pbr_opacity));
                    else if (pbr_transmittance > 0)
                        result.SetColor("_Color", result.GetColor("_Color") * new Color(1, 1, 1, 1 - pbr_transmittance));
                }
                
                if (pbr_emission > 0)
                {
                    if (pbr_emission_color != null)
                        result.SetColor("_EmissiveColor", pbr_emission_color.ToUnityColor() * pbr_emission);
                    
                    result.SetColor("_BaseColor", result.GetColor("_BaseColor") * new Color(1, 1, 1, 0.99f));
                }
            }

            return result;
        }

        /// <summary>
        /// Writes Lit-style properties from the given data, which may be a layer rather than this.
        /// Base colour is scaled by pbr_base in RGB only, since the three-argument Color has alpha
        /// 1. Smoothness is 1 - roughness, so roughness 0.3 gives 0.7.
        /// </summary>
        private void ConfigureLitMaterial(Material material, CeramicMaterial ceramicMaterial, CeramicObjectsStorage objectsStorage)
        {
            if (ceramicMaterial.pbr_base_color != null)
                material.SetColor("_BaseColor", ceramicMaterial.pbr_base_color.ToUnityColor() * new Color(ceramicMaterial.pbr_base, ceramicMaterial.pbr_base, ceramicMaterial.pbr_base));

            material.SetFloat("_Metallic", ceramicMaterial.pbr_metalness);
            material.SetFloat("_Smoothness", 1 - ceramicMaterial.pbr_roughness);

            if (ceramicMaterial.albedoMap != null)
            {
                var fName = Path.GetFileName(ceramicMaterial.albedoMap.filename);
                if (fName != null && objectsStorage.Textures.TryGetValue(fName, out var albedo))
                    material.SetTexture("_BaseMap", albedo);
                else
                    Debug.LogError($"Can\'t find texture {fName}.");
            }

            if (ceramicMaterial.bumpMap != null)
            {
                var fName = Path.GetFileName(ceramicMaterial.bumpMap.filename);
                if (fName != null && objectsStorage.Textures.TryGetValue(fName, out var bump))
                    material.SetTexture("_BumpMap", bump);
                else
                    Debug.LogError($"Can\'t find texture {fName}.");
            }
            else
            {
                // Clearing the normal map stops the preset's own normal texture from showing when
                // the data has none.
                material.SetTexture("_BumpMap", null);
            }

            // Offset and scale are applied to the base map only; rotate and renderMatrix are not
            // read here.
            if (ceramicMaterial.texTransform != null)
            {
                material.SetTextureOffset("_BaseMap", ceramicMaterial.texTransform.translate.ToUnityVector2());
                material.SetTextureScale("_BaseMap", ceramicMaterial.texTransform.scale.ToUnityVector2());
            }
        }

        /// <summary>
        /// Uses the same mapping as ConfigureLitMaterial but with HDRP property names. Index -1
        /// writes unsuffixed properties, and 0 to 3 write that layer's suffixed ones. A null layer
        /// is logged and skipped, leaving the preset's values in that slot.
        /// </summary>
        private void ConfigureHDMaterial(Material material, CeramicMaterial ceramicMaterial, CeramicObjectsStorage objectsStorage, int index = -1)
        {
            if (ceramicMaterial == null)
            {
                Debug.LogWarning(material.name + " doesn't have assigned ceramic material");
                return;
            }

            var indexString = index == -1 ? string.Empty : index.ToString();

            if (ceramicMaterial.pbr_base_color != null)
            {
                var color = ceramicMaterial.pbr_base_color.ToUnityColor()
                            * new Color(ceramicMaterial.pbr_base, ceramicMaterial.pbr_base, ceramicMaterial.pbr_base);

                // The brightening reads the metalness of the material or layer passed in, and adds
                // v times metalness, so v 0.4 at metalness 0.5 becomes 0.6. HSVToRGB keeps values
                // above 1 as HDR by default.
                if (ceramicMaterial.pbr_metalness > 0)
                {
                    Color.RGBToHSV(color, out var h, out var s, out var v);
                    v += v * ceramicMaterial.pbr_metalness;
                    color = Color.HSVToRGB(h, s, v);
                }

                material.SetColor("_BaseColor" + indexString, color);
            }

            material.SetFloat("_Metallic" + indexString, ceramicMaterial.pbr_metalness);
            material.SetFloat("_Smoothness" + indexString, 1 - ceramicMaterial.pbr_roughness);

            if (ceramicMaterial.albedoMap != null)
            {
                var fName = Path.GetFileName(ceramicMaterial.albedoMap.filename);
                // Path.GetFileName returns null for a null filename; that case is checked before
                // the lookup and reported as missing.
                if (fName != null && objectsStorage.Textures.TryGetValue(fName, out var albedo))
                    material.SetTexture("_BaseColorMap" + indexString, albedo);
                else
                    Debug.LogError($"Can\'t find texture {fName}.");
            }

            if (ceramicMaterial.bumpMap != null)
            {
                var fName = Path.GetFileName(ceramicMaterial.bumpMap.filename);
                if (fName != null && objectsStorage.Textures.TryGetValue(fName, out var bump))
                    material.SetTexture("_NormalMap" + indexString, bump);
                else
                    Debug.LogError($"Can\'t find texture {fName}.");
            }
            else
            {
                material.SetTexture("_NormalMap" + indexString, null);
            }

            if (ceramicMaterial.texTransform != null)
            {
                material.SetTextureOffset("_BaseColorMap" + indexString, ceramicMaterial.texTransform.translate.ToUnityVector2());
                material.SetTextureScale("_BaseColorMap" + indexString, ceramicMaterial.texTransform.scale.ToUnityVector2());
            }
        }
    }
}
