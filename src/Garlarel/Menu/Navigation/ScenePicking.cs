/*
 * Each frame it casts a ray from the controller toward the menu cylinder and keeps at most one
 * SelectableItem as the picked scene. It moves the old and new items through SetSelection.
 * SceneInfoHolder reads PickedScene through the static Instance.
 */
using UnityEngine;

namespace Garlarel.Menu.Navigation
{
    public class ScenePicking : MonoBehaviour
    {
        [SerializeField]
        private Vector3 _indent = -Vector3.down;

        [SerializeField]
        private LineRenderer _line;

        [SerializeField]
        private Transform _controller;

        [SerializeField]
        private MenuCylinder _menu;

        public static ScenePicking Instance { get; private set; }
        public SelectableItem PickedScene { get; private set; }

        private void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            _line.SetPositions(new Vector3[] { Vector3.zero, Vector3.up });
        }

        private void Update()
        {
            var controllerDirection = _controller.transform.localToWorldMatrix.MultiplyVector(Vector3.forward);
            // Only the horizontal part of the aim counts. A controller pointing almost straight up
            // or down is ignored for that frame.
            controllerDirection.y = 0;
            if (controllerDirection.magnitude < 0.01f)
                return;
            // Stretches the line until its horizontal reach equals the radius. With radius 2 and a
            // horizontal part of 0.5 (aimed 60 degrees down), the length is 4.
            var length = _menu.Radius / controllerDirection.magnitude;

            _line.SetPosition(0, _controller.transform.position + _indent);
            _line.SetPosition(1, _controller.forward * length + _controller.transform.position);

            // The ray goes from line point 0 toward point 1, reaches up to twice the radius and
            // hits only the Default layer.
            if (Physics.Raycast(new Ray(_line.GetPosition(0), _line.GetPosition(1) - _line.GetPosition(0)), out var ray, _menu.Radius * 2, LayerMask.GetMask(new string[] { "Default" })) && ray.transform.TryGetComponent<SelectableItem>(out var item))
            {
                if (PickedScene != item)
                {
                    Debug.Log(item.Parent.name + " selected");
                    PickedScene?.SetSelection(false);
                    PickedScene = item;
                    item.SetSelection(true);
                }
            }
            else
            {
                PickedScene?.SetSelection(false);
                PickedScene = null;
            }
        }
    }
}
