/*
 * Turns a saved plan into a Building: walls join at shared corners, and each room found in the
 * walls is matched with the saved room whose bounds hold its middle. The room's hash then maps to
 * the saved floor and ceiling surface guids, which RoomContour.UpdateGuid reads.
 */
using System.Collections.Generic;
using System.Linq;
using Garlarel;
using Garlarel.SceneManagement.DTOs;
using Garlarel.Utils;
using UnityEngine;

namespace SceneLoading
{
    public static class CeramicFloorConverter
    {
        /// <summary>
        /// Maps an upper-cased room hash to that room's saved (floor guid, ceiling guid) pair.
        /// Convert replaces the whole dictionary on each call, so only the last plan's rooms
        /// remain.
        /// </summary>
        public static Dictionary<string, (string, string)> GroundCeilingHashes = new Dictionary<string, (string, string)>();

        public static Building Convert(CeramicPlan plan)
        {
            var building = new Building();
            GroundCeilingHashes = new Dictionary<string, (string, string)>();
            // A null plan or null floor list yields an empty building, and a null wall list gives
            // a floor with no walls.
            foreach (var ceramicFloor in plan?.floors ?? new CeramicFloor[0])
            {
                var floor = new Floor(ceramicFloor.height);
                building.Floors.Add(floor);
                foreach (var ceramicWall in ceramicFloor.walls ?? new CeramicWall[0])
                {
                    // An end within the snap distance of an existing corner reuses that corner, so
                    // walls meeting there share one WallCorner, which the mitring and the contour
                    // search depend on.
                    var start = Corner(floor, ceramicWall.start);
                    var end = Corner(floor, ceramicWall.end);
                    var wall = new Wall(start, end, ceramicWall.leftOffset, ceramicWall.rightOffset, floor);
                    if (ceramicWall.forward != null)
                        wall.Front.Ids = ceramicWall.forward;
                    if (ceramicWall.backward != null)
                        wall.Back.Ids = ceramicWall.backward;
                    if (ceramicWall.guid != null)
                        wall.Guid = ceramicWall.guid;
                    start.AddWall(wall);
                    end.AddWall(wall);
                    floor.Walls.Add(wall);
                }

                // A room without a box can never be matched, so it is dropped here.
                var rooms = ceramicFloor.rooms?.Values.Where(r => r.world_aabb != null).ToList() ?? new List<CeramicRoom>();
                // Only counter-clockwise walks are matched, because a clockwise walk over the same
                // corners hashes differently.
                foreach (var contour in floor.FindContours().Where(c => !c.Clockwise))
                {
                    // This is the mean of the walls' start corners. If the four walls start at the
                    // corners of a 4 by 4 square from (0,0), it is x = 2, z = 2. Only x and z are
                    // tested below, inclusively, and the first room whose box holds the point
                    // wins.
                    var middle = contour.Walls.Aggregate(Vector3.zero, (sum, w) => sum + w.Source.StartCorner.Position) / contour.Walls.Count;
                    var room = rooms.FirstOrDefault(r =>
                    {
                        // The box is shifted by the same scene offset as the corners, so both are
                        // in one frame.
                        var b = r.world_aabb.ToUnityBounds().Move(-Garlarel.SceneLoader.SceneOffset);
                        return middle.x >= b.min.x && middle.x <= b.max.x && middle.z >= b.min.z && middle.z <= b.max.z;
                    });
                    if (room != null)
                        GroundCeilingHashes[RoomHashGenerator.CalculateHash(contour).ToUpper()] = (room.floor_guid, room.ceiling_guid);
                }
                // This runs after the floor's hashes are stored, so the rooms it builds can find
                // their guids.
                floor.UpdateRooms();
            }
            return building;
        }

        private static WallCorner Corner(Floor floor, CeramicVector3 point)
        {
            var position = point.ToUnityVector3(CoordinateSystemOrientation.ZUpRightHanded) - Garlarel.SceneLoader.SceneOffset;
            var corner = floor.CornerCollection.WallCorners.Find(c => Vector3.Distance(c.Position, position) < FloorsBuilder.SnapDistance);
            if (corner == null)
            {
                corner = new WallCorner(position);
                floor.CornerCollection.Add(corner);
            }
            return corner;
        }
    }
}
