/*
 * Holds tile resource metadata with a single integer wallpaper roll length.
 */
namespace Garlarel.SceneManagement.DTOs
{
    public class CeramicResource
    {
        public int WallpaperRollLength;
    }
}
