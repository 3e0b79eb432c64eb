/*
 * Loads a scene from disk through SceneLoader, then places the observer camera in a free spot on
 * the first room of the current floor before turning VR on. The spot comes from TrySetCamera,
 * which tries ground triangles first and ceiling triangles second.
 */
using System.Threading.Tasks;
using Garlarel.DataManagement;
using Garlarel.UI;
using Garlarel.Utils;
using UnityEngine;

namespace Garlarel.SceneLoading
{
    public class LocalSceneLoader : MonoBehaviour
    {
        [SerializeField]
        private SceneLoader _sceneLoader = default;
        public async Task LoadScene(string jscene, string folder)
        {
            _sceneLoader.PathToJson = jscene;
            _sceneLoader.PathToResourcesFolder = folder;
            await _sceneLoader.RunAsync(new DiskDataProvider()); //It is LOCAL scene loader, so use NOT network loader

            var offset = Vector3.zero;
            if (SceneLoader.LoadedBuilding != null &&
                SceneLoader.LoadedBuilding.Floors != null && 
                SceneLoader.LoadedBuilding.Floors.Count > FloorDisplayer.CurrFloor)
            {
                var floor = SceneLoader.LoadedBuilding.Floors[FloorDisplayer.CurrFloor];
                if (floor != null && floor.Rooms != null && floor.Rooms.Count > 0)
                {
                    var room = floor.Rooms[0];

                    // Ground points are raised by one unit. If the ground yields none, offset is
                    // reset and ceiling points are lowered by one unit instead; with no building,
                    // floor or room, the camera goes to the origin.
                    if (!TrySetCamera(room.Ground, Vector3.up, out offset))
                    {
                        TrySetCamera(room.Ceiling, Vector3.down, out offset);
                    }
                }
            }
            
            CameraModeHandler.Instance.ToObserverModeTeleport(offset, true);
            global::CameraScripts.VRModeSwticher.EnableVR();
        }

        /// <summary>
        /// Walks triangles of submesh 0, taking each incenter in world space plus the offset, and
        /// returns at the first point with no collider within 0.35. If every point is occupied it
        /// still returns true with the last triangle's point. It returns false only without a mesh
        /// or a complete triangle; with 7 indices the loop runs for i = 0 and 3.
        /// </summary>
        private bool TrySetCamera(RoomContour contour, Vector3 offset, out Vector3 spawnPoint)
        {
            spawnPoint = Vector3.zero;
            if (contour != null &&
                contour.Surface != null &&
                contour.Surface.Mesh != null &&
                contour.Surface.Mesh.sharedMesh != null)
            {
                var vertices = contour.Surface.Mesh.sharedMesh.vertices;
                var indices = contour.Surface.Mesh.sharedMesh.GetIndices(0);
                var result = false;
                for (var i = 0; i < indices.Length - 2; i += 3)
                {
                    result = true;
                    var inc = GeometryUtils.GetTriangleIncenter(vertices[indices[i]], vertices[indices[i + 1]], vertices[indices[i + 2]]);
                    spawnPoint = contour.Surface.Mesh.transform.TransformPoint(inc) + offset;
                    var players = Physics.OverlapSphere(spawnPoint, 0.35f);
                    if ((players.Length == 0))
                        return true;
                }

                return result;
            }

            return false;
        }
    }
}
