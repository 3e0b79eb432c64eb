/*
 * While the middle mouse button is held, passes the cursor hit point to CameraPan and replaces all
 * gizmo points with one red marker there.
 */
using UnityEngine;

public class PanCommand : MouseCursorCommand
{
    public PanCommand() : base(true)
    {
        KeyCode = KeyCode.Mouse2;
        CommandType = CommandType.Continuous;
    }

    public override void Execute()
    {
        base.Execute();
        CameraPan.Instance.UpdatePosition(HitPoint);
        Garlarel.GizmosDrawer.PointsToDraw.Clear();
        Garlarel.GizmosDrawer.PointsToDraw.Add((HitPoint, Color.red));
    }
}
