/*
 * Holds texture scale, translate, rotation and a render matrix for a material.
 */
namespace Garlarel.SceneManagement.DTOs
{
    public class CeramicTextureTransform
    {
        public CeramicVector2 scale;
        public CeramicVector2 translate;
        public float rotate;
        public CeramicMatrix4x4 renderMatrix;
    }
}
