using System;
using System.Collections.Generic;
using UnityEngine;

namespace Garlarel.Menu
{
    /// <summary>
    /// Lays out scene menu items on a cylinder around this transform, in rows of _countInRow that
    /// drop one item height plus _verticalIndent per row. Start loads items through MenuLoader for
    /// the current scene folder. FillItems sorts them by name and takes positions from the endless
    /// MenuItemPositions sequence until every item is placed.
    /// </summary>
    public class MenuCylinder : MonoBehaviour
    {
        private List<MenuItem> _items;
        
        [SerializeField] private MenuItem _menuItemPrefab;
        
        [SerializeField] private int _countInRow;
        [SerializeField] private float _argDegrees;
        [SerializeField] private float _verticalIndent;
        [SerializeField] private float _radius;

        [SerializeField] MenuLoader _loader;

        public float Radius => _radius;

        private void Awake()
        {
            _items = new List<MenuItem>();
        }

        private void Start()
        {
            MenuItemRawInfo[] rawItems = _loader.GetItems(SceneInfoHolder.Instance.SceneFolder);
            if(rawItems != null)
                FillItems(rawItems);
        }
        
        public void FillItems(params MenuItemRawInfo[] rawItems)
        {
            _items.Clear();
            
            // Sorts the caller's array in place.
            Array.Sort(rawItems, new MenuItemRawInfoComparer());

            if (rawItems.Length == 0)
                return;

            var index = 0;
            // The sequence never ends, so the break below is what stops this loop.
            foreach (var position in MenuItemPositions(_menuItemPrefab.MenuItemSize.y))
            {
                var item = Instantiate(_menuItemPrefab).GetComponent<MenuItem>();
                item.name = rawItems[index].Name;
                item.transform.SetParent(transform);
                item.Initialize(rawItems[index].Sprite, rawItems[index].Name, rawItems[index].JScene, rawItems[index].Resources);
                _items.Add(item);
                index += 1;
                item.transform.position = position;

                // The y part is zeroed so each item's forward axis points horizontally away from
                // the cylinder and the items stay upright.
                var rotationDirection = position - transform.position;
                rotationDirection.y = 0.0f;
                item.transform.rotation = Quaternion.LookRotation(
                    rotationDirection,
                    Vector3.up);

                if (index >= rawItems.Length)
                    break;
            }
        }

        public IEnumerable<Vector3> MenuItemPositions(float menuItemHeight)
        {
            // Items sit _argDegrees / _countInRow apart. With 4 items and 120 degrees the step is
            // 30, giving 0, 30, 60 and 90 degrees; the row spans one step less than _argDegrees.
            var quaternion = Quaternion.Euler(0, _argDegrees / _countInRow, 0);
            
            var planePositions = new Vector3[_countInRow];
            var startPosition = Vector3.forward * _radius;
            for (var i = 0; i < planePositions.Length; i++)
            {
                planePositions[i] = startPosition;
                startPosition = quaternion * startPosition;
            }
            
            var index = 0;
            var count =  planePositions.Length;
            // Each new row moves down by one item height plus the indent.
            var verticalIndent = -(menuItemHeight + _verticalIndent)*Vector3.up;
            var sumVerticalIndent = Vector3.zero;
            
            while (true)
            {
                yield return planePositions[index] + sumVerticalIndent;
                index += 1;
                if (index >= count)
                {
                    index = 0;
                    sumVerticalIndent += verticalIndent;
                }
            }
        }
    }
}
