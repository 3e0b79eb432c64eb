/*
 * Moves a surface from its old scene guid to a new one in the shared GuidDictionary tables. It
 * first detaches the surface from every table under the old guid, taking over the Boxes and
 * Rotation of the old loaded entry. Then it registers the surface under the new guid and applies a
 * material stored for that guid.
 */
using System.Collections.Generic;
using Garlarel.RoomBuilderModule.Parts;

namespace Garlarel.Tools
{
    public static class SurfaceGuidSetter
    {
        public static void SetGuid(string value, Surface surface)
        {
            // Stays an empty list when the old guid has no loaded entry, so in that case a surface
            // written to LoadedSurfaces below gets empty Boxes.
            var boxes = new List<Box>();

            if (surface.Ids.scene_guid != null)
            {
                if (GuidDictionary.ObjectsWithGuid.ContainsKey(surface.Ids.scene_guid))
                    GuidDictionary.ObjectsWithGuid[surface.Ids.scene_guid] = null;
                if (GuidDictionary.SurfacesWithOneGuid.ContainsKey(surface.Ids.scene_guid))
                    GuidDictionary.SurfacesWithOneGuid[surface.Ids.scene_guid].Remove(surface);
                if (GuidDictionary.LoadedSurfaces.ContainsKey(surface.Ids.scene_guid))
                {
                    boxes = GuidDictionary.LoadedSurfaces[surface.Ids.scene_guid].Boxes;
                    surface.Rotation = GuidDictionary.LoadedSurfaces[surface.Ids.scene_guid].Rotation;
                    // The old key is dropped rather than left holding null, which readers of the
                    // table would dereference; the same guid is written back below.
                    if (value != surface.Ids.scene_guid)
                        GuidDictionary.LoadedSurfaces.Remove(surface.Ids.scene_guid);
                }
            }

            surface.Ids.scene_guid = value;
            // A null value only detaches: the old entries are already cleared, so the surface ends
            // with no guid and no registrations.
            if(surface.Ids.scene_guid == null)
                return;
            
            
            // ObjectsWithGuid and LoadedSurfaces are updated only for keys that already exist.
            // Setting the same guid again clears its entries above and then writes them back with
            // this surface.
            if (GuidDictionary.ObjectsWithGuid.ContainsKey(surface.Ids.scene_guid))
                GuidDictionary.ObjectsWithGuid[surface.Ids.scene_guid] = surface;
            if (GuidDictionary.SurfaceMaterials.ContainsKey(value))
                surface.Material = GuidDictionary.SurfaceMaterials[surface.Ids.scene_guid];
            if (!GuidDictionary.SurfacesWithOneGuid.ContainsKey(surface.Ids.scene_guid))
                GuidDictionary.SurfacesWithOneGuid[surface.Ids.scene_guid] = new List<Surface>();
            if (GuidDictionary.LoadedSurfaces.ContainsKey(surface.Ids.scene_guid))
            {
                GuidDictionary.LoadedSurfaces[surface.Ids.scene_guid] = surface;
                GuidDictionary.LoadedSurfaces[surface.Ids.scene_guid].Boxes = boxes;
            }
            GuidDictionary.SurfacesWithOneGuid[surface.Ids.scene_guid].Add(surface);
        }
    }
}
