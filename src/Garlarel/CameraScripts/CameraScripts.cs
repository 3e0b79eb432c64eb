/*
 * The cameras of the room builder: the edit camera looks down on the plan and can turn around the
 * room's centre; the observer is the VR rig walking inside. CameraModeHandler switches between
 * them, and VRModeSwticher tells whether VR is on.
 */
using System;
using UnityEngine;

namespace Garlarel.UI
{
    public class CameraModeHandler : MonoBehaviour
    {
        public enum CameraMode
        {
            Edit,
            Observer
        }

        public static CameraModeHandler Instance;
        public Camera EditCamera;
        public GameObject Observer;
        public CameraMode Mode { get; private set; } = CameraMode.Edit;

        private void Awake()
        {
            Instance = this;
        }

        public void ToEditMode()
        {
            Mode = CameraMode.Edit;
            if (EditCamera != null)
                EditCamera.enabled = true;
            if (Observer != null)
                Observer.SetActive(false);
        }

        public void ToObserverMode()
        {
            Mode = CameraMode.Observer;
            if (EditCamera != null)
                EditCamera.enabled = false;
            if (Observer != null)
                Observer.SetActive(true);
        }

        /// <summary>
        /// Switches to the observer and puts it at position, turned back to face +z when asked.
        /// </summary>
        public void ToObserverModeTeleport(Vector3 position, bool resetRotation)
        {
            ToObserverMode();
            if (Observer == null)
                return;
            Observer.transform.position = position;
            if (resetRotation)
                Observer.transform.rotation = Quaternion.identity;
        }
    }
}

namespace Garlarel.CameraScripts
{
    /// <summary>
    /// Turns the edit camera around the vertical axis through the room's centre.
    /// </summary>
    public class RotateAroundCamera : MonoBehaviour
    {
        public static Vector3 RotationCenter { get; private set; }

        public static void SetRotationCenter(Vector3 center)
        {
            RotationCenter = center;
        }

        public void Rotate(float degrees)
        {
            transform.RotateAround(RotationCenter, Vector3.up, degrees);
        }
    }

    /// <summary>
    /// Turns the camera by Degrees on every frame its key is held.
    /// </summary>
    public class RotateAroundCommand : AbstractCommand
    {
        public float Degrees;
        private readonly RotateAroundCamera _camera;

        public RotateAroundCommand(RotateAroundCamera camera, float degrees, KeyCode key)
        {
            _camera = camera;
            Degrees = degrees;
            KeyCode = key;
            CommandType = CommandType.Continuous;
        }

        public override void Execute()
        {
            _camera.Rotate(Degrees);
            base.Execute();
        }
    }
}

namespace CameraScripts
{
    public static class VRModeSwticher
    {
        public static bool VREnabled { get; private set; }
        public static event Action<bool> VRModeChanged;

        public static void EnableVR()
        {
            VREnabled = true;
            VRModeChanged?.Invoke(true);
        }

        public static void DisableVR()
        {
            VREnabled = false;
            VRModeChanged?.Invoke(false);
        }
    }
}

namespace Garlarel
{
    using System.Collections.Generic;
    using UnityEngine.UI;

    /// <summary>
    /// Marker points the editor draws over the scene, each with its colour.
    /// </summary>
    public static class GizmosDrawer
    {
        public static List<(Vector3, Color)> PointsToDraw = new List<(Vector3, Color)>();
    }

    /// <summary>
    /// The toggle that shows or hides the surfaces while building.
    /// </summary>
    public class BuildModeToggle : MonoBehaviour
    {
        public static event Action<bool> OnSurfacesVisionChange;
        public Toggle Toggle;

        private void Start()
        {
            Toggle.onValueChanged.AddListener(value => OnSurfacesVisionChange?.Invoke(value));
        }
    }
}
