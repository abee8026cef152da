/// <summary>
/// Stateless class with only an empty constructor; it implements IElementSwapper.
/// </summary>
internal sealed class ElementPickContext : IElementSwapper
{
    public ElementPickContext()
    {
    }
}
