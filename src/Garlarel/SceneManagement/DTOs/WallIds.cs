/*
 * Holds a wall reference: id, scene guid and a shov value.
 */
namespace Garlarel.SceneManagement.DTOs
{
    public class WallIds
    {
        public string id;
        public string scene_guid;
        public float shov;
    }
}
