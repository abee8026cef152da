/// <summary>
/// Stateless class with only an empty constructor; it implements IModeResolver.
/// </summary>
internal sealed class DefaultToolPage : IModeResolver
{
    public DefaultToolPage()
    {
    }
}
