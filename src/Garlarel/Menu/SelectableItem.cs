/*
 * Moves its parent menu item forward while it is pointed at and back when it is not.
 */
using UnityEngine;

namespace Garlarel.Menu
{
    public class SelectableItem : MonoBehaviour
    {
        [SerializeField]
        private float _forwardIndent = 0.5f;
        private Vector3 _activePos;
        private Vector3 _inactivePos;

        [SerializeField]
        private MenuItem _parent;
        public MenuItem Parent => _parent;

        private void Start()
        {
            // Both positions are captured once at Start. Any later move of the parent is undone
            // the next time selection changes.
            _activePos = Parent.transform.localPosition + Parent.transform.localRotation * Vector3.forward * _forwardIndent;
            _inactivePos = Parent.transform.localPosition;
        }

        public void SetSelection(bool value)
        {
            if (value)
            {
                Parent.transform.localPosition = _activePos;
            }
            else
            {
                Parent.transform.localPosition = _inactivePos;
            }
        }
    }
}
