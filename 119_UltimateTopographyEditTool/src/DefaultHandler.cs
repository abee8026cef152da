/// <summary>
/// Holds no state or members of its own.
/// </summary>
internal sealed class DefaultHandler : IReadyCheck
{
    public DefaultHandler()
    {
    }
}
