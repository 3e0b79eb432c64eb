/*
 * Turns the mouse position into a point on the loaded building's plane and keeps it in HitPoint
 * for subclasses. It can also tell whether the pointer is over UI. A silent command skips the
 * history entry.
 */
using System.Collections.Generic;
using Garlarel;
using UnityEngine;
using UnityEngine.EventSystems;

public class MouseCursorCommand : AbstractCommand
{
    private bool Silent;

    protected Vector3 HitPoint;

    public MouseCursorCommand(bool silent)
    {
        Silent = silent;
    }

    /// <summary>
    /// This counts as a UI click only if some object under the pointer is not tagged "LineSize"; if
    /// every hit carries that tag, it returns false.
    /// </summary>
    public bool IsClickOnUI()
    {
        if (EventSystem.current.IsPointerOverGameObject())
        {
            PointerEventData pointer = new PointerEventData(EventSystem.current) { pointerId = -1, };
            pointer.position = Input.mousePosition;
            var results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(pointer, results);
            foreach (var result in results)
            {
                if (!result.gameObject.CompareTag("LineSize"))
                {
                    return true;
                }
            }
        }
        return false;
    }


    public override void Execute()
    {
        if (!Silent)
        {
            base.Execute();
        }

        var mousePos = (Vector2) Input.mousePosition;
        var mouseRay = Camera.main.ScreenPointToRay(mousePos);
        
        // A ray that misses the building plane, or meets it behind the camera, leaves the last
        // hit point in place.
        if (!SceneLoader.LoadedBuilding.Plane.Raycast(mouseRay, out var hitDistance))
            return;
        // The hit point is the ray origin plus its direction times the distance that Raycast wrote
        // out.
        HitPoint = mouseRay.origin + mouseRay.direction * hitDistance;
    }
}
