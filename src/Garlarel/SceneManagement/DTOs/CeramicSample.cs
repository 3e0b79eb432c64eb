/*
 * Holds a sample: master id, cell and row growth, master rotation and nested children.
 */
namespace Garlarel.SceneManagement.DTOs
{
    public class CeramicSample
    {
        public string master_id;
        public CeramicVector2 cellGrow;
        public CeramicVector2 rowGrow;
        public float master_rotation;
        public CeramicSampleChild[] children;
    }
}
