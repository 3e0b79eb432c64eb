/*
 * Keeps a pool of point lights matching a grid laid over a surface. The pool grows or shrinks
 * through LightManager, and each light is then placed on a grid point.
 */
using UnityEngine;
using Garlarel.Utils.Extensions;
using System.Collections.Generic;
using Lighting;

namespace Garlarel.Lighting
{
    public class LightGrid : MonoBehaviour
    {
        public static LightGrid Instance;

        private List<Light> _lightPool;

        public int LightPower;
        public Vector2 Step;

        private void Awake()
        {
            Instance = this;
            _lightPool = new List<Light>();

        }

        public void UpdateGrid(Surface surface)
        {
            // Destroyed lights compare equal to null in Unity and are removed. The i-- keeps the
            // loop from skipping the next entry.
            for (int i = 0; i < _lightPool.Count; i++)
            {
                if (_lightPool[i] == null)
                {
                    _lightPool.RemoveAt(i);
                    i--;
                }
            }

            var grid = GridCreator.CreateGrid(surface, LightDensityField.Density, LightDensityField.Density);
            // With 4 pooled lights and a 6-point grid, 2 are added and none deleted. With 6 lights
            // and 4 points, 2 are deleted.
            var toAdd = Mathf.Max(0, grid.Length - _lightPool.Count);
            var toDelete = Mathf.Max(0, _lightPool.Count - grid.Length);
            LightManager.AddPointLights("Grid Light", LightPower, Vector3.zero, toAdd);

            for (int i = 0; i < toAdd; i++)
            {
                // AddLight appends to LoadedSceneData.Lights, so the last toAdd entries are the
                // lights just created.
                _lightPool.Add(LoadedSceneData.Lights[LoadedSceneData.Lights.Count - 1 - i].Item1);
            }

            for (int i = 0; i < toDelete; i++)
            {
                var light = _lightPool[_lightPool.Count - 1];
                int index = -1;
                // Light deletion works by index in the shared list, so the pool's last light is
                // looked up there first.
                foreach (var (lightIndex, (nextLight, _)) in LoadedSceneData.Lights.Enumerate())
                {
                    if (nextLight == light)
                    {
                        index = lightIndex;
                        break;
                    }
                }

                _lightPool.RemoveAt(_lightPool.Count - 1);

                LightManager.DeleteLight(index);
            }

            // The pool size now equals the grid length, so each index has a light.
            foreach (var (i, point) in grid.Enumerate())
            {
                _lightPool[i].transform.position = point;
            }
        }
    }
}
