/*
 * Builds a Cubemap from the environment's image names, resolving each in
 * CeramicObjectsStorage.Textures and flipping it vertically before copying it into a face.
 */
using Garlarel.DataManagement;
using UnityEngine;

namespace Garlarel.SceneManagement.DTOs
{
    public static class EnvironmentExtension
    {
        public static Cubemap AsCubeMap(this CeramicEnvironment environment, CeramicObjectsStorage storage)
        {
            Cubemap cubeMap = null;
            var faceCount = 0;

            // Faces follow list order cast to CubemapFace, so the first image fills face 0. A
            // missing image still uses up its face index and leaves that face unset, and the
            // cubemap is sized from the first found image's width.
            foreach (var image in environment.cubemap_images)
            {
                if (storage.Textures.TryGetValue(image, out var t))
                {
                    var flipped = FlipTexture(t as Texture2D);
                    cubeMap = cubeMap != null ? cubeMap : new Cubemap(flipped.width, TextureFormat.RGB24, false);
                    cubeMap.SetPixels(flipped.GetPixels(), (CubemapFace)faceCount++);
                    GameObject.Destroy(flipped);
                }
                else
                {
                    faceCount++;
                }
            }
            
            // Returns null when no image was found; otherwise Apply(true, true) uploads the faces
            // and makes the cubemap no longer readable from script.
            cubeMap?.Apply(true, true);
            return cubeMap;
        }

        /// <summary>
        /// Copies rows in reverse, so pixel (i, j) lands at row height - j - 1; for height 4, row 0
        /// goes to row 3. The input texture is destroyed.
        /// </summary>
        private static Texture2D FlipTexture(Texture2D original)
        {
            var flipped = new Texture2D(original.width, original.height);
            
            var xN = original.width;
            var yN = original.height;
            
            for (var i = 0; i < xN; i++)
                for (var j = 0; j < yN; j++)
                    flipped.SetPixel(i, yN - j - 1, original.GetPixel(i, j));

            Object.Destroy(original);
            return flipped;
        }
    }
}
