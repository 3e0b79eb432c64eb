/*
 * Each frame it matches the settings' preset pool to the active render pipeline. HDRP is checked
 * first, then URP, and anything else, including no pipeline asset, falls back to Builtin.
 */
using UnityEngine;
using UnityEngine.Rendering.HighDefinition;
using UnityEngine.Rendering.Universal;

namespace Garlarel.Core
{
    public class PresetPoolChooser : MonoBehaviour
    {
        public PresetPool Builtin;
        public PresetPool Universal;
        public PresetPool HighDefenition;

        private void Update()
        {
            if(UnityEngine.Rendering.GraphicsSettings.renderPipelineAsset is HDRenderPipelineAsset)
            {
                Change(HighDefenition);
                return;
            }

            if(UnityEngine.Rendering.GraphicsSettings.renderPipelineAsset is UniversalRenderPipelineAsset)
            {
                Change(Universal);
                return;
            }

            Change(Builtin);
        }

        private void Change(PresetPool presetPool)
        {
            // Writing only on a change means the warning is logged once for each switch, not every
            // frame.
            if (presetPool == SettingsProvider.Settings.PresetPool)
                return;
            SettingsProvider.Settings.PresetPool = presetPool;
            Debug.LogWarning($"Preset pool changed to {presetPool}.");
        }
    }
}
