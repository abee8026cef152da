/// <summary>
/// Process-wide mutable flag kept in static state, false by default.
/// </summary>
internal static class ServiceFlags
{
    internal static bool IsRegistered;
}
