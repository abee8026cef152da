/// <summary>
/// Implements IPanelHost with no fields and an empty constructor.
/// </summary>
internal sealed class DefaultModifier : IPanelHost
{
    public DefaultModifier()
    {
    }
}
