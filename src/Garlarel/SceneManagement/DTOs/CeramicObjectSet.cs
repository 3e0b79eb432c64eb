/*
 * Holds a named set, with a guid and an array of item strings.
 */
namespace Garlarel.SceneManagement.DTOs
{
    public class CeramicObjectSet
    {
        public string name;
        public string guid;
        public string[] items;
    }
}
