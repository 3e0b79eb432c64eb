/*
 * Base for key-bound commands: executing one appends it to the shared history, and Undo does
 * nothing unless overridden.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class AbstractCommand
{
    public KeyCode KeyCode;
    public CommandType CommandType;

    public virtual void Execute()
    {
        CommandsPool.CommandsHistory.Add(this);
    }

    public virtual void Undo() { }
}
