/*
 * Draw accepts a CeramicScene and returns without reading or changing it.
 */
using Garlarel.SceneManagement.DTOs;

namespace Garlarel.Helpers
{
    public class HierarchyDrawer
    {
        public void Draw(CeramicScene ceramicScene)
        {
            
        }
    }
}
