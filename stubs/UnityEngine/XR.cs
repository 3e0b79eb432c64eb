// Stand-in for Unity's XR input (UnityEngine.XR) and the XR Interaction Toolkit type the project
// names: no device is rebuilt. The host example adds InputDevices and sets their feature values.
using System;
using System.Collections.Generic;

namespace UnityEngine.XR
{
    [Flags]
    public enum InputDeviceCharacteristics : uint
    {
        None = 0, HeadMounted = 1, Camera = 2, HeldInHand = 4, HandTracking = 8, EyeTracking = 16,
        TrackedDevice = 32, Controller = 64, TrackingReference = 128, Left = 256, Right = 512, Simulated6DOF = 1024
    }

    public struct InputFeatureUsage<T>
    {
        public string name { get; }
        public InputFeatureUsage(string usageName) { name = usageName; }
    }

    public static class CommonUsages
    {
        public static readonly InputFeatureUsage<Vector2> primary2DAxis = new InputFeatureUsage<Vector2>("Primary2DAxis");
        public static readonly InputFeatureUsage<float> trigger = new InputFeatureUsage<float>("Trigger");
        public static readonly InputFeatureUsage<bool> primaryButton = new InputFeatureUsage<bool>("PrimaryButton");
        public static readonly InputFeatureUsage<bool> secondaryButton = new InputFeatureUsage<bool>("SecondaryButton");
    }

    /// <summary>A device is a handle on shared state, so copies in lists see the host's changes.</summary>
    public struct InputDevice
    {
        private readonly Dictionary<string, object> _values;
        public InputDeviceCharacteristics characteristics { get; }
        public string name { get; }
        public InputDevice(string name, InputDeviceCharacteristics characteristics)
        {
            this.name = name; this.characteristics = characteristics; _values = new Dictionary<string, object>();
        }
        public void Set<T>(InputFeatureUsage<T> usage, T value) => _values[usage.name] = value;
        public bool TryGetFeatureValue<T>(InputFeatureUsage<T> usage, out T value)
        {
            if (_values != null && _values.TryGetValue(usage.name, out var v) && v is T t) { value = t; return true; }
            value = default; return false;
        }
    }

    public static class InputDevices
    {
        /// <summary>
        /// Only devices the host adds to Connected are found here; Unity lists the connected
        /// hardware.
        /// </summary>
        public static readonly List<InputDevice> Connected = new List<InputDevice>();
        public static void GetDevicesWithCharacteristics(InputDeviceCharacteristics desired, List<InputDevice> inputDevices)
        {
            inputDevices.Clear();
            foreach (var d in Connected) if ((d.characteristics & desired) == desired) inputDevices.Add(d);
        }
    }
}

namespace UnityEngine.XR.Interaction.Toolkit
{
    public class TeleportationArea : MonoBehaviour { }
}
