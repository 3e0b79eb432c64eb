/*
 * When InputHandler runs a command: once on the frame its key goes down, or every frame it is
 * held. Single commands are run by their owner, not by InputHandler.
 */
public enum CommandType
{
    Click,
    Continuous,
    Single
}
