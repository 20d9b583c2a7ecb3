/*
 * Lets other threads post work for the main thread through two queues, each guarded by a lock. An
 * enqueue holds the lock only briefly. Each Do method copies the pending items out under the lock
 * and runs them after releasing it, so an item that enqueues more work neither blocks nor runs
 * that work in the same pass.
 */
using System.Collections.Generic;

/// <summary>
/// Work that the AI thread hands to the main thread; the main thread runs it from its update.
/// </summary>
public static class QueueToMainThread
{
    private static readonly Queue<RequestAICommandsQueueItem> commandTasks = new Queue<RequestAICommandsQueueItem>();
    private static readonly Queue<GeneralParameterlessQueueItem> generalTasks = new Queue<GeneralParameterlessQueueItem>();

    public static void EnqueueCommandsTask( RequestAICommandsQueueItem Item )
    {
        lock ( commandTasks )
            commandTasks.Enqueue( Item );
    }

    public static void EnqueueGeneralTask( GeneralParameterlessQueueItem Item )
    {
        lock ( generalTasks )
            generalTasks.Enqueue( Item );
    }

    /// <summary>
    /// Items run in the order they were queued.
    /// </summary>
    public static void DoCommandTasks()
    {
        RequestAICommandsQueueItem[] items;
        lock ( commandTasks )
        {
            items = commandTasks.ToArray();
            commandTasks.Clear();
        }
        foreach ( RequestAICommandsQueueItem item in items )
            item.Execute();
    }

    public static void DoGeneralTasks()
    {
        GeneralParameterlessQueueItem[] items;
        lock ( generalTasks )
        {
            items = generalTasks.ToArray();
            generalTasks.Clear();
        }
        foreach ( GeneralParameterlessQueueItem item in items )
            item.Execute();
    }
}
