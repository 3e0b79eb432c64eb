/*
 * Turns each scene painter into a wallpaper panel object. First, each canvas-type surface has its
 * mesh rebuilt and its renderer hidden. Then each painter gets a GameObject with a Painter
 * component, a convex MeshCollider and a mesh triangulated from copies of its named contour shape.
 * Painters are registered on the shared HierarchyBuilder by guid and parent guid, either of which
 * may be missing, so its later Build places them.
 */
using System;
using System.Collections.Generic;
using Garlarel.DataManagement;
using Garlarel.SceneManagement.DTOs;
using Garlarel.WallBuilding;
using MeshBuilding;
using UnityEngine;

namespace Garlarel.SceneManagement.Loading
{
    public class CeramicWallpaperLoader: MonoBehaviour
    {
        public void Load(CeramicPainter[] ceramicPainters, IResourceStorage resourceStorage, HierarchyBuilder hierarchyBuilder)
        {
            foreach (var surface in GuidDictionary.LoadedSurfaces.Values)
            {
                if (surface.Type == CeramicSurfaceType.Canvas)
                {
                    MeshBuilding.MeshFactory.Surface.UpdateMesh(surface, out _);
                    surface.Mesh.GetComponent<MeshRenderer>().enabled = false;
                }
            }

            foreach (var ceramicPainter in ceramicPainters)
            {
                var painterGo = new GameObject("Painter " + ceramicPainter.guid);

                var painter = painterGo.AddComponent<Painter>();
                painter.Collider = painter.gameObject.AddComponent<MeshCollider>();
                painter.Collider.convex = true;
                
                // A painter whose shape is missing from the contours is logged and skipped,
                // leaving its object with only a Painter and a collider.
                if(!resourceStorage.Contours.TryGetValue(ceramicPainter.shape, out var contours))
                {
                    Debug.LogError($"Can't find contour {ceramicPainter.shape}.");
                    continue;
                }

                var copy = new List<Contour>();
                
                foreach (var baseContour in contours)
                {
                    // Each stored contour goes through Copier.CopyContour before it is placed in
                    // the Polygon, rather than the stored list being handed over.
                    copy.Add(Copier.CopyContour(baseContour));
                }
                
                var poly = new Polygon(copy);

                painter.CeramicId = ceramicPainter.id;
                
                if (ceramicPainter.guid != null)
                    painter.Guid = Guid.Parse(ceramicPainter.guid);
                
                hierarchyBuilder?.RegisterObject(ceramicPainter.id, ceramicPainter.parent_id, CeramicWindowLoader.ParseGuid(ceramicPainter.guid), CeramicWindowLoader.ParseGuid(ceramicPainter.parent_guid), painterGo);
                
                painter.Polygon = poly;
                painter.gameObject.AddComponent<MeshFilter>().sharedMesh = poly.Triangulate();
                painter.InvoluteGuid = ceramicPainter.involute;
                // The offset is converted from Z-up right-handed coordinates, and storing it in the
                // Vector2 Offset drops the z component.
                painter.Offset = ceramicPainter.offset.ToUnityVector3(CoordinateSystemOrientation.ZUpRightHanded);
            }
        }
    }
}
