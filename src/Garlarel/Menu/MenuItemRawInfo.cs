/*
 * Holds the sprite, name and paths of one menu entry before it becomes a MenuItem, with a comparer
 * that sorts entries by Name.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Garlarel.Menu
{
    public class MenuItemRawInfo
    {
        public Sprite Sprite
        {
            get;
            set;
        }
        
        public string Name
        {
            get;
            set;
        }
        
        public string JScene
        {
            get;
            set;
        }
        
        public string Resources
        {
            get;
            set;
        }
    }

    public class MenuItemRawInfoComparer : IComparer<MenuItemRawInfo>
    {
        public int Compare(MenuItemRawInfo x, MenuItemRawInfo y)
        {
            // Uses string.CompareTo, which is culture-sensitive; x.Name must not be null.
            return x.Name.CompareTo(y.Name);
        }
    }
}
