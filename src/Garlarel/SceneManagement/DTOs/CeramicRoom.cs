/*
 * Holds a room: name, placement matrix, world and local bounds, and floor and ceiling guids.
 */
namespace Garlarel.SceneManagement.DTOs
{
    public class CeramicRoom
    {
        public string name;
        public CeramicMatrix4x4 matrix;
        public CeramicBounds world_aabb;
        public CeramicBounds local_aabb;
        public string floor_guid;
        public string ceiling_guid;
    }
}
