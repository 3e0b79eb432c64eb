/*
 * Holds a rectangular surface: guid, width, height and a four-component direction.
 */
namespace Garlarel.SceneManagement.DTOs
{
    public class CeramicRectSurface
    {
        public string guid;
        public float width;
        public float height;
        public CeramicVector4 dir;
    }
}
