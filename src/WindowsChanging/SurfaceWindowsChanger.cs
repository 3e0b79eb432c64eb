/*
 * Rebuilds a surface's black window from the surface outline at zero seam and remeshes it, then
 * carries the change down to its green and yellow windows. Nothing happens without a mesh or a
 * black window.
 */
using Garlarel;
using UnityEngine;

namespace WindowsChanging
{
    public class SurfaceWindowsChanger: WindowsChanger
    {
        public static void Change(Surface surface)
        {
            if (surface.Mesh == null || surface.BlackWindow == null)
            {
                return;
            }

            // The copy is taken before the edit, so green windows can be shifted by how the black
            // window's edges moved.
            var tmpContour = Copier.CopyWindow(surface.BlackWindow);
            EquidistantWindowEdit.Change(surface, 0, surface.BlackWindow);
            SetMeshToWindow(surface.BlackWindow);
            GYWindowsBoundsChange(surface.BlackWindow, tmpContour);
        }
    }
}
