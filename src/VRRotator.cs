/*
 * Turns the rig in yaw by the stick's x value in degrees on each call, pivoting on the camera's
 * position; it listens to the left stick, and VRMover also calls Rotate directly.
 */
using UnityEngine;

public class VRRotator : MonoBehaviour
{
    [SerializeField]
    private Transform camera;

    void Start()
    {
        VRInput.LeftStickPosition += Rotate;
    }

    private void OnDestroy()
    {
        VRInput.LeftStickPosition -= Rotate;
    }

    public void Rotate(Vector2 dir)
    {
        Quaternion rot = Quaternion.Euler(0, dir.x, 0);
        transform.position = rot * (transform.position - camera.position) + camera.position;
        transform.rotation = rot * transform.rotation;
    }
}
