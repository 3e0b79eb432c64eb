/*
 * Draw logs a loaded CeramicScene as a tree: each surface with the windows and insets on it, then
 * the objects with their meshes, and the rooms of each floor.
 */
using System.Linq;
using System.Text;
using Garlarel.SceneManagement.DTOs;
using UnityEngine;

namespace Garlarel.Helpers
{
    public class HierarchyDrawer
    {
        public void Draw(CeramicScene ceramicScene)
        {
            var text = new StringBuilder();
            var areas = ceramicScene.areas ?? new CeramicArea[0];
            void DrawAreas(string parentGuid, int depth)
            {
                foreach (var area in areas.Where(a => a.parent_guid == parentGuid))
                {
                    text.AppendLine($"{new string(' ', depth * 2)}{area.type} {area.name ?? area.guid}");
                    DrawAreas(area.guid, depth + 1);
                }
            }
            foreach (var surface in ceramicScene.surfaces ?? new CeramicSurface[0])
            {
                text.AppendLine($"Surface {surface.name ?? surface.guid} ({surface.type})");
                DrawAreas(surface.guid, 1);
            }
            foreach (var obj in ceramicScene.objects ?? new CeramicObject[0])
                text.AppendLine($"Object {obj.name}: {obj.mesh ?? "no mesh"}");
            foreach (var floor in ceramicScene.plan?.floors ?? new CeramicFloor[0])
                foreach (var room in floor.rooms?.Values ?? Enumerable.Empty<CeramicRoom>())
                    text.AppendLine($"Room {room.name} on {floor.name}");
            Debug.Log(text.ToString().TrimEnd());
        }
    }
}
