/*
 * Moves the main camera by the offset between a cursor point and the ground hit below the camera;
 * the first call stores Offset and moves nothing, since both terms cancel.
 */
using UnityEngine;

public class CameraPan : MonoBehaviour
{
    public static CameraPan Instance;
    private Camera Camera;
    public Vector3? Offset = null;
    private void Start()
    {
        Instance = this;
        Camera = Camera.main;
    }

    public void UpdatePosition(Vector3 pos)
    {
        RaycastHit h;
        Physics.Raycast(Camera.transform.position, -Camera.transform.up, out h);
        Offset = Offset ?? (h.point - pos);
        Camera.transform.position -= (Offset.Value + (pos - h.point));
    }
}
