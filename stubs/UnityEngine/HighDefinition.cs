// Stand-in for the High Definition Render Pipeline types the project names
// (UnityEngine.Rendering.HighDefinition): the renderer is not rebuilt; these hold the settings the
// project writes.
namespace UnityEngine.Rendering.HighDefinition
{
    public class HDRenderPipelineAsset : RenderPipelineAsset { }

    public enum LightUnit { Lumen, Candela, Lux, Nits, Ev100 }

    public class HDAdditionalLightData : MonoBehaviour
    {
        public float shapeWidth { get; set; }
        public float shapeHeight { get; set; }
        public float shapeRadius { get; set; }
        public float intensity { get; set; }
        public float range { get; set; }
        public LightUnit lightUnit { get; set; }
        public bool shadowsEnabled { get; private set; } = true;
        public void EnableShadows(bool enabled) => shadowsEnabled = enabled;
    }

    public struct ProbeSettings
    {
        public enum Mode { Baked, Custom, Realtime }
        public enum RealtimeMode { EveryFrame, OnEnable, OnDemand }
        public InfluenceVolume influence;
    }

    public class InfluenceVolume
    {
        public Vector3 boxSize { get; set; }
    }

    public class HDProbe : MonoBehaviour
    {
        private ProbeSettings _settings = new ProbeSettings { influence = new InfluenceVolume() };
        public ref ProbeSettings settings => ref _settings;
        public InfluenceVolume influenceVolume => _settings.influence;
        public ProbeSettings.Mode mode { get; set; }
        public ProbeSettings.RealtimeMode realtimeMode { get; set; }
        public bool renderRequested { get; private set; }
        /// <summary>
        /// Here this only sets renderRequested and nothing is rendered, whereas in HDRP it asks the
        /// renderer to render this probe on its next update.
        /// </summary>
        public void RequestRenderNextUpdate() => renderRequested = true;
    }

    public class PlanarReflectionProbe : HDProbe { }

    public class HDAdditionalReflectionData : HDProbe { }
}
