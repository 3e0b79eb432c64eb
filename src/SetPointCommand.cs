/*
 * Sets a wall point either from the cursor on a left click or, through ExecuteWithParam, straight
 * from typed coordinates on the floors builder.
 */
using UnityEngine;

public class SetPointCommand : MouseCursorCommand
{
    public SetPointCommand() : base(false)
    {
        KeyCode = KeyCode.Mouse0;
        CommandType = CommandType.Single;
    }

    public Vector3 Execute()
    {
        base.Execute();
        ExecuteWithParam(HitPoint);
        return HitPoint;
    }

    public void ExecuteWithParam(Vector3 point)
    {
        Garlarel.SceneLoader.LoadedBuilding.FloorsBuilder.SetPoint(point);
    }
}
