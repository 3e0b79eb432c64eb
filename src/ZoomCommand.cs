/*
 * Zooms an orthographic camera by the scroll delta, clamping the size at 2; for example, size 3
 * with delta 2 becomes 2, not 1.
 */
using Garlarel;
using UnityEngine;

public class ZoomCommand : MouseScrollCommand
{
    private Camera Camera;
    public ZoomCommand(Camera camera) : base()
    {
        Camera = camera;
    }

    public override void Execute()
    {
        if ((Camera.orthographicSize - ScrollDelta) < 2)
            Camera.orthographicSize = 2;
        else
            Camera.orthographicSize -= ScrollDelta;
        base.Execute();
    }
}
