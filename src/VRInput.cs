/*
 * Polls XR controllers each frame and republishes their sticks as static events, so movers and
 * rotators can react without holding a reference to this component. Only the first device found
 * for each hand is read. While the right trigger is past 0.8, the right stick goes out on the
 * left-stick event, so it drives whatever listens to the left stick.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.XR;

public class VRInput : MonoBehaviour
{
    public static event Action<Vector2> LeftStickPosition;
    public static event Action<Vector2> RightStickPosition;

    public float RightTrigger
    {
        get;
        private set;
    } = 0;

    public static VRInput Instance
    {
        get;
        private set;
    }

    private List<InputDevice> _rightHandedDevices = new List<InputDevice>();
    private List<InputDevice> _leftHandedDevices = new List<InputDevice>();

    private void Awake()
    {
        // Each Awake overwrites the static instance, so if several exist, the last one awakened
        // wins.
        Instance = this;
    }
    private void Update()
    {
        // The device lists are refilled every frame, so controllers that connect or drop out at
        // runtime are picked up.
        InputDevices.GetDevicesWithCharacteristics(InputDeviceCharacteristics.Left, _leftHandedDevices);
        InputDevices.GetDevicesWithCharacteristics(InputDeviceCharacteristics.Right, _rightHandedDevices);

        if (_leftHandedDevices.Count > 0)
        {
            _leftHandedDevices[0].TryGetFeatureValue(CommonUsages.primary2DAxis, out Vector2 leftHandedAxisData);
            LeftStickPosition?.Invoke(leftHandedAxisData);
        }

        if(_rightHandedDevices.Count > 0)
        {
            _rightHandedDevices[0].TryGetFeatureValue(CommonUsages.trigger, out float trigger);

            _rightHandedDevices[0].TryGetFeatureValue(CommonUsages.primary2DAxis, out Vector2 rightHandedAxisData);
            if (trigger < 0.8f)
            {
                RightStickPosition?.Invoke(rightHandedAxisData);
            }
            else
            {
                LeftStickPosition?.Invoke(rightHandedAxisData);
            }
            RightTrigger = trigger;
        }
    }
}
