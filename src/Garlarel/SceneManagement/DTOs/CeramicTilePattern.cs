/*
 * Holds a tile pattern: name, cell and row growth, gap and its placed parts.
 */
namespace Garlarel.SceneManagement.DTOs
{
    public class CeramicTilePattern
    {
        public string name;
        public CeramicVector2 cellGrow;
        public CeramicVector2 rowGrow;
        public float gap;
        public CeramicTilePatternPart[] children;
    }
}
