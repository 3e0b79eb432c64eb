/*
 * Called with a list of commands, it runs Click commands only on the frame their key goes down and
 * Continuous commands on every frame the key is held; commands of other types are skipped. On the
 * edit scene's camera it creates the camera commands and runs them every frame: panning with the
 * middle mouse button, turning around the room's centre, and zooming by the scroll wheel.
 */
using System.Collections.Generic;
using UnityEngine;

public class InputHandler : MonoBehaviour
{
    public float RotationStep = 1;
    public List<AbstractCommand> Commands;
    private ZoomCommand _zoom;

    private void Start()
    {
        var rotator = GetComponent<Garlarel.CameraScripts.RotateAroundCamera>() ?? gameObject.AddComponent<Garlarel.CameraScripts.RotateAroundCamera>();
        _zoom = new ZoomCommand(GetComponent<Camera>());
        Commands = new List<AbstractCommand>
        {
            new PanCommand(),
            new Garlarel.CameraScripts.RotateAroundCommand(rotator, RotationStep, KeyCode.E),
            new Garlarel.CameraScripts.RotateAroundCommand(rotator, -RotationStep, KeyCode.Q)
        };
    }

    private void Update()
    {
        // A pan starts afresh each time the middle button goes down.
        if (!Input.GetKey(KeyCode.Mouse2))
            CameraPan.Instance.Offset = null;
        _zoom.ScrollDelta = Input.mouseScrollDelta.y;
        _zoom.Execute();
        HandleInput(Commands);
    }

    public static void HandleInput(List<AbstractCommand> commandsToHandle)
    {
        foreach (AbstractCommand command in commandsToHandle)
        {
            if (command.CommandType == CommandType.Click && Input.GetKeyDown(command.KeyCode))
            {
                command.Execute();
            }

            if (command.CommandType == CommandType.Continuous && Input.GetKey(command.KeyCode))
            {
                command.Execute();
            }
        }
    }
}
