/*
 * The reflection parts CeramicReflectionLoader uses: the resolution a planar probe is made at
 * (which is also its priority, full resolution first), a switch that forces a planar probe off, a
 * renderer of room cubemaps for the built-in pipeline and the component that re-renders a room
 * probe once the scene is built.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering.HighDefinition;

namespace Garlarel.SceneManagement.Loading
{
    public partial class CeramicReflectionLoader
    {
        public PlanarReflectionProbe LoadPlanarReflection(GameObject obj, CubemapReflectionLOD.RuntimeResolutionType resolution) =>
            LoadPlanarReflection(obj, (int)resolution);

        /// <summary>
        /// HDRP probes made at run time capture once when they are set up.
        /// </summary>
        private void ConfigureHDReflection(HDProbe probe)
        {
            probe.RequestRenderNextUpdate();
        }
    }

    public class CubemapReflectionLOD : MonoBehaviour
    {
        public enum RuntimeResolutionType
        {
            Full,
            Half
        }
    }

    public class PlanarReflectionLOD : MonoBehaviour
    {
        private bool _forsedOff;

        /// <summary>
        /// While set, the probe on this object stays off.
        /// </summary>
        public bool forsedOff
        {
            get => _forsedOff;
            set
            {
                _forsedOff = value;
                var probe = GetComponent<PlanarReflectionProbe>();
                if (probe != null && value)
                    probe.enabled = false;
            }
        }
    }

    public class CubmapRenderer : MonoBehaviour
    {
        public int Resolution = 128;

        /// <summary>
        /// Renders the six faces seen from this object's position.
        /// </summary>
        public Cubemap Render()
        {
            var camera = GetComponent<Camera>() ?? gameObject.AddComponent<Camera>();
            var cubemap = new Cubemap(Resolution, TextureFormat.RGB24, false);
            var target = new RenderTexture(Resolution, Resolution, 16);
            var face = new Texture2D(Resolution, Resolution);
            foreach (CubemapFace f in Enum.GetValues(typeof(CubemapFace)))
            {
                if (f == CubemapFace.Unknown)
                    continue;
                camera.targetTexture = target;
                camera.Render();
                RenderTexture.active = target;
                face.ReadPixels(new Rect(0, 0, Resolution, Resolution), 0, 0);
                RenderTexture.active = null;
                cubemap.SetPixels(face.GetPixels(), f);
            }
            camera.targetTexture = null;
            cubemap.Apply();
            return cubemap;
        }
    }

    public class ReflectionUpdater : MonoBehaviour
    {
        public CubmapRenderer CubmapRenderer;
        public CeramicSceneLoader CeramicSceneLoader;

        private void Start()
        {
            CeramicSceneLoader.SceneBuildedEvent += _ => UpdateReflection();
        }

        public void UpdateReflection()
        {
            CubmapRenderer.transform.position = transform.position;
            GetComponent<ReflectionProbe>().customBakedTexture = CubmapRenderer.Render();
        }
    }
}
