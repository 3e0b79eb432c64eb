/*
 * Holds own and parent ids and guids, two shape strings and an offset vector.
 */
namespace Garlarel.SceneManagement.DTOs
{
    public class CeramicPainter
    {
        public string id;
        public string parent_id;
        public string guid;
        public string parent_guid;
        public string involute;
        public string shape;
        public CeramicVector3 offset;
    }
}
