/*
 * A point of the plan where walls meet; it keeps the walls that end on it and its own marker mesh.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Garlarel
{
    public class WallCorner
    {
        public Vector3 Position;
        public List<Wall> Walls = new List<Wall>();
        public MeshFilter Mesh;

        public WallCorner(Vector3 position)
        {
            Position = position;
        }

        public void AddWall(Wall wall)
        {
            if (!Walls.Contains(wall))
                Walls.Add(wall);
        }

        public void RemoveWall(Wall wall) => Walls.Remove(wall);
    }
}
