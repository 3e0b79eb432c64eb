/*
 * Called with a list of commands, it runs Click commands only on the frame their key goes down and
 * Continuous commands on every frame the key is held; commands of other types are skipped.
 */
using System.Collections.Generic;
using UnityEngine;

public class InputHandler : MonoBehaviour
{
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
