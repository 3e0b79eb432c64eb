/*
 * Deletes a wall corner together with every wall attached to it. It updates the floor's
 * collections, destroys the meshes and raises WallRemoved once for each wall.
 */
using System;
using UnityEngine;

namespace Garlarel.RoomBuilderModule
{
    public static class CornerRemover
    {
        public static event Action<Wall> WallRemoved;
        
        public static void Remove(WallCorner wallCorner, Floor floor)
        {
            foreach (var wall in wallCorner.Walls)
            {
                // A wall joins two corners, so it is unlinked from the opposite corner; the
                // removed corner's own list is left alone, which keeps this foreach valid.
                var otherCorner = wall.EndCorner != wallCorner ? wall.EndCorner : wall.StartCorner;
                otherCorner.Walls.Remove(wall);
                floor.Walls.Remove(wall);
                UnityEngine.Object.Destroy(wall.Mesh.gameObject);
                // Object.Destroy takes effect at the end of the frame, so handlers still see the
                // wall's mesh object.
                WallRemoved.Invoke(wall);
            }
            floor.CornerCollection.Remove(wallCorner);
            UnityEngine.Object.Destroy(wallCorner.Mesh.gameObject);
        }
    }
}
