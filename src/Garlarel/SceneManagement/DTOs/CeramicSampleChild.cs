/*
 * Holds a recursive child node of a sample, with its own position, rotation and children.
 */
namespace Garlarel.SceneManagement.DTOs
{
    public class CeramicSampleChild
    {
        public string master_id;
        public CeramicVector3 position;
        public float rotation;
        public CeramicSampleChild[] children;
    }
}
