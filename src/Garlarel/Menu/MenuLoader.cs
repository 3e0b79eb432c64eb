/*
 * Builds the entries for the scene menu from one folder. Each subfolder counts as a scene only
 * when a matching .jscene file and .jpg preview sit beside it. The preview is turned into a sprite
 * scaled to the menu item size. Each result pairs the scene path, its resource folder and a
 * readable name.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;

namespace Garlarel.Menu
{
    public class MenuLoader : MonoBehaviour
    {
        /// <summary>
        /// Target sprite size in world units; the longer side of each preview is fitted to the
        /// matching component.
        /// </summary>
        [SerializeField]
        private Vector2 _itemSize;

        public MenuItemRawInfo[] GetItems(string folderPath)
        {
            // A null or missing folder gives null, not an empty array, so callers must check for
            // both.
            if (folderPath == null || !Directory.Exists(folderPath))
            {
                Debug.LogError($"Folder \"{folderPath}\" doesn't exists.");
                return null;
            }

            var directories = Directory.GetDirectories(folderPath);
            var infos = new List<MenuItemRawInfo>();
            for (int i = 0; i < directories.Length; i++)
            {
                // Scene files sit next to the folder they belong to, so "Rooms/Blue_Bath" needs
                // "Rooms/Blue_Bath.jscene" and "Rooms/Blue_Bath.jpg".
                var jfile = directories[i] + ".jscene";
                var ifile = directories[i] + ".jpg";
                if (File.Exists(jfile) && File.Exists(ifile))
                {
                    var rawData = File.ReadAllBytes(ifile);
                    Texture2D texture = new Texture2D(2, 2);
                    texture.filterMode = FilterMode.Point;
                    texture.LoadImage(rawData);

                    // Pixels per unit for the sprite. A 1024x512 preview with item size (2,1)
                    // gives 1024/2 = 512, so the sprite is 2x1 units.
                    var ratio = texture.width > texture.height
                        ? texture.width / _itemSize.x
                        : texture.height / _itemSize.y;
                    var icon = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), 0.5f * Vector2.one, ratio);

                    // Paths use forward slashes, and underscores in the name become spaces, so
                    // "Blue_Bath" shows as "Blue Bath".
                    infos.Add(new MenuItemRawInfo()
                    {
                        JScene = jfile.Replace('\\', '/'),
                        Name = Path.GetFileNameWithoutExtension(jfile).Replace('_', ' '),
                        Resources = directories[i].Replace('\\', '/'),
                        Sprite = icon
                    });
                }
            }

            return infos.ToArray();
        }
    }
}
