/*
 * Keeps one static history list; Execute and CommandMade both append to it without checking for
 * duplicates.
 */
using System.Collections.Generic;

public static class CommandsPool
{
    public static List<AbstractCommand> CommandsHistory = new List<AbstractCommand>();

    public static void CommandMade(AbstractCommand command)
    {
        CommandsHistory.Add(command);
    }
}
