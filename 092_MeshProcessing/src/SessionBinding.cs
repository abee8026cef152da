/// <summary>
/// Holds a SessionContext through a plain get/set property with no checks.
/// </summary>
internal sealed class SessionBinding : ContextBase
{
    private SessionContext session;

    public SessionContext Session
    {
        get => session;
        set => session = value;
    }
}
