/*
 * Holds a building plan: an array of floors and the world bounding box.
 */
namespace Garlarel.SceneManagement.DTOs
{
    public class CeramicPlan
    {
        public CeramicFloor[] floors;
        public CeramicBounds world_aabb;
    }
}
