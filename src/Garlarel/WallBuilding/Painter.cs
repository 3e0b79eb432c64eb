/*
 * A wallpaper panel laid on a canvas surface: its outline, the surface it is unrolled from, its
 * offset on that surface and its collider.
 */
using System;
using UnityEngine;

namespace Garlarel.WallBuilding
{
    public class Painter : MonoBehaviour
    {
        public string CeramicId;
        public Guid Guid;
        public Polygon Polygon;
        public string InvoluteGuid;
        public Vector2 Offset;
        public MeshCollider Collider;
    }
}

namespace SceneSelection
{
    /// <summary>
    /// A light the user can pick and dim, up to the intensity it was loaded with.
    /// </summary>
    public class LightSelectable : MonoBehaviour
    {
        public float MaxIntencity;
    }
}

namespace ObjectsSets
{
    /// <summary>
    /// A set of loaded objects under one guid, as kept in GuidDictionary.LoadedSets.
    /// </summary>
    public class ObjectSet
    {
        public string Name;
        public GameObject[] Items;
    }
}
