/// <summary>
/// Adds one history entry per scroll gesture: a positive delta starts the gesture, and a later zero
/// delta records it and resets; negative deltas start nothing.
/// </summary>
public class MouseScrollCommand : AbstractCommand
{
    public float ScrollDelta;

    private bool CommandStarted = false;

    public override void Execute()
    {
        if (ScrollDelta > 0 && !CommandStarted)
        {
            CommandStarted = true;
        }

        if (ScrollDelta == 0.0f && CommandStarted)
        {
            base.Execute();
            CommandStarted = false;
        }
    }


}
