/*
 * Turns the menu cylinder with the right stick and moves it up or down with the left stick. It
 * subscribes in Start and unsubscribes in OnDestroy.
 */
using UnityEngine;

namespace Garlarel.Menu.Navigation
{
    public class CylinderMovementController : MonoBehaviour
    {
        [SerializeField]
        private MenuCylinder _menu;

        [SerializeField]
        private float _movementMultiplier;

        private void Start()
        {
            VRInput.RightStickPosition += RotateMenu;
            VRInput.LeftStickPosition += MoveMenu;
        }

        private void RotateMenu(Vector2 direction)
        {
            // Stick x is used directly as degrees, so x = 1 turns the menu -1 degree about world Y
            // on each event.
            var rotation = Quaternion.Euler(0, -direction.x, 0);
            _menu.transform.rotation = rotation * _menu.transform.rotation;
        }

        private void MoveMenu(Vector2 direction)
        {
            // Pushing the stick up moves the menu down, scaled by _movementMultiplier.
            _menu.transform.position += new Vector3(0, -direction.y, 0) * _movementMultiplier;
        }

        private void OnDestroy()
        {
            VRInput.RightStickPosition -= RotateMenu;
            VRInput.LeftStickPosition -= MoveMenu;
        }
    }
}
