namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using System.Threading;

/// <summary>
/// The request the softscape handler takes next: RevitEventBridge.Submit puts it (aja) before it
/// raises the event, RequestHandler.Execute takes it, which leaves None.
/// </summary>
internal sealed class RequestSource
{
    private int request = (int)CommandId.None;

    public CommandId Take()
    {
        return (CommandId)Interlocked.Exchange(ref request, (int)CommandId.None);
    }

    public void aja(CommandId command)
    {
        Interlocked.Exchange(ref request, (int)command);
    }
}
