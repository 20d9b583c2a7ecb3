using System;

/// <summary>
/// A call another thread wants made on the main thread.
/// </summary>
public class GeneralParameterlessQueueItem
{
    private Action action;

    public static GeneralParameterlessQueueItem Create( Action Action )
    {
        GeneralParameterlessQueueItem item = new GeneralParameterlessQueueItem();
        item.action = Action;
        return item;
    }

    public void Execute()
    {
        action();
    }
}
