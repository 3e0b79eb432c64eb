/*
 * Runs the base cursor step, reports its hit point to the preview wall through OnPositionUpdated
 * and returns it; the mouse drawing loop calls it once per frame.
 */
using UnityEngine;

public class PreviewWallCommand : MouseCursorCommand
{
    private Garlarel.FloorsBuilder _fb { get => Garlarel.SceneLoader.LoadedBuilding.FloorsBuilder; }
    public static event System.Action<Vector3> OnPositionUpdated;
    public PreviewWallCommand() : base(true)
    {

    }

    public Vector3 Execute()
    {
        base.Execute();
        OnPositionUpdated?.Invoke(HitPoint);
        return HitPoint;
    }
}
