/*
 * What a scene load does and with which presets: which build steps run, how materials and
 * colliders are made, how many planar reflections may be on, and how yellow windows follow their
 * green ones. SettingsProvider holds the settings the running program uses.
 */
using System;
using UnityEngine;

namespace Garlarel
{
    public enum PriorIdType
    {
        Guid,
        Id
    }

    [Flags]
    public enum YellowWindowUpdateMode
    {
        None = 0,
        OnLoad = 1,
        OnChange = 2
    }

    public class Settings
    {
        public PresetPool PresetPool;
        public bool ShowDownloadLog;
        public bool HandleMultiMaterials;
        public PriorIdType PriorIdType = PriorIdType.Guid;
        public bool CreateAmbientLight = true;
        public bool LoadObjects = true;
        public bool LoadTiles = true;
        public bool LoadLights = true;
        public bool LoadReflections = true;
        public bool UseEmissionsAsLights = true;
        public float TileSurfaceZOffset = 0.001f;
        public bool AddObjectColliders = true;
        public bool UseConvexColliders = true;
        public int MaxPlanarReflectionsCount = 2;
        public YellowWindowUpdateMode YellowWindowUpdateMode = YellowWindowUpdateMode.OnLoad | YellowWindowUpdateMode.OnChange;
    }

    /// <summary>
    /// The materials and fallback textures each render pipeline needs.
    /// </summary>
    public class PresetPool
    {
        public string Name;
        public Material Default;
        public Material DoubleSided;
        public Material Transparent;
        public Material Layered2DoubleSided;
        public Material Layered3DoubleSided;
        public Material Layered4DoubleSided;
        public Material ErrorMaterial;
        public Material ErrorModelMaterial;
        public Texture2D ErrorTexture;
        public Texture2D DefaultNormalMap;

        public override string ToString() => Name;
    }
}

namespace Garlarel.Core
{
    public static class SettingsProvider
    {
        public static Settings Settings;
    }
}
