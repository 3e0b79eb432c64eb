/*
 * Shared steps for passing a window change down the nesting: remeshing a window, refitting each
 * green window to its black one, and refitting yellow windows to their green one. Each level
 * copies the child before editing it, so the next level can compare the old outline with the new
 * one.
 */
using Garlarel;
using UnityEngine;
using Polygon = Garlarel.Polygon;
using WindowsChanging.WindowEdit.WindowEditUtils;
using Garlarel.Core;

namespace WindowsChanging
{
    public abstract class WindowsChanger
    {
        protected static void SetMeshToWindow(AbstractWindow window)
        {
            MeshFilter meshFilter = window.gameObject.GetComponent<MeshFilter>();
            // The collider shares the new mesh, so picking matches the shape that is drawn.
            meshFilter.mesh = window.Polygon.Triangulate();
            meshFilter.mesh.RecalculateNormals();
            window.Collider.sharedMesh = meshFilter.mesh;
        }

        protected static void GYWindowsBoundsChange(BlackWindow blackWindow, TransformedContour oldBlackWindow)
        {
            foreach (var greenWindow in blackWindow.GetGreenWindows())
            {
                var greenWindowCount = blackWindow.GreenWindowCount;
                TransformedContour oldWindow = Copier.CopyWindow(greenWindow);
                // With one green window, it is rebuilt as a zero-seam copy of the whole black
                // outline. With several, each is only shifted by how the black window's border
                // bands moved, measured with 0.1 accuracy.
                if (greenWindowCount == 1)
                {
                    EquidistantWindowEdit.Change(blackWindow.CoordinateSystem, blackWindow.Polygon,
                        blackWindow.gameObject, 0, greenWindow);
                }
                else
                {
                    BoundsWindowEdit.Change(oldBlackWindow, blackWindow, greenWindow, 0.1f);

                }

                SetMeshToWindow(greenWindow);

                // The yellow windows are refitted only after the green mesh is set, and they
                // compare against the green copy taken before its edit.
                YellowWindowChange(greenWindow, oldWindow);
            }
        }

        protected static void YellowWindowChange(GreenWindow greenWindow, TransformedContour oldGreenWindow)
        {
            YellowWindowEdit.Change(greenWindow, oldGreenWindow);
            foreach (var yellowWindow in greenWindow.GetYellowWindows())
            {
                SetMeshToWindow(yellowWindow);
                // With no settings loaded, yellow windows regrow on every change; otherwise they
                // regrow only when the OnChange flag is set.
                if (SettingsProvider.Settings == null || SettingsProvider.Settings.YellowWindowUpdateMode.HasFlag(YellowWindowUpdateMode.OnChange))
                {
                    yellowWindow.GrowAndCut(int.MaxValue);
                }
            }
        }

    }
}
