/*
 * Static registries keyed by guid string and shared across the program: loaded surfaces, objects,
 * sets and materials, plus lists of surfaces and objects grouped under a guid.
 */
using System.Collections.Generic;
using ObjectsSets;
using UnityEngine;
using Garlarel;

public static class GuidDictionary
{
    /// <summary>
    /// Wall.Guid rewrites entries here, but only for keys already present.
    /// </summary>
    public static Dictionary<string, IGuidHolder> ObjectsWithGuid = new Dictionary<string, IGuidHolder>();

    /// <summary>
    /// RoomContour.UpdateGuid reads surfaces from here by guid.
    /// </summary>
    public static Dictionary<string, Surface> LoadedSurfaces = new Dictionary<string, Surface>();
    public static Dictionary<string, GameObject> LoadedObjects = new Dictionary<string, GameObject>();
    public static Dictionary<string, ObjectSet[]> LoadedSets = new Dictionary<string, ObjectSet[]>();

    public static Dictionary<string, List<Surface>> SurfacesHoles = new Dictionary<string, List<Surface>>();
    public static Dictionary<string, List<Surface>> SurfacesWithOneGuid = new Dictionary<string, List<Surface>>();
    public static Dictionary<string, List<GameObject>> SurfaceObjects = new Dictionary<string, List<GameObject>>();

    public static Dictionary<string, Material> SurfaceMaterials = new Dictionary<string, Material>();
}
