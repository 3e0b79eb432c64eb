/*
 * Wraps a single resource record as tile metadata.
 */
namespace Garlarel.SceneManagement.DTOs
{
    public class CeramicTileMeta
    {
        public CeramicResource Resource;
    }
}
