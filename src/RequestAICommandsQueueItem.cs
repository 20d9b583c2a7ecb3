/// <summary>
/// Commands the AI thread asks for, handed to the main thread to be requested there.
/// </summary>
public class RequestAICommandsQueueItem
{
    private GameCommand[] commands;

    public static RequestAICommandsQueueItem Create( GameCommand[] Commands )
    {
        RequestAICommandsQueueItem item = new RequestAICommandsQueueItem();
        item.commands = Commands;
        return item;
    }

    public void Execute()
    {
        for ( int i = 0; i < commands.Length; i++ )
            Game.Instance.RequestGameCommand( commands[i] );
    }
}
