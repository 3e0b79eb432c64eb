/*
 * Holds a wall: start and end points, left and right offsets, forward and backward wall id
 * records, and a guid.
 */
namespace Garlarel.SceneManagement.DTOs
{
    public class CeramicWall
    {
        public CeramicVector3 start;
        public CeramicVector3 end;
        public float leftOffset;
        public float rightOffset;
        public WallIds forward;
        public WallIds backward;
        public string guid;
    }
}
