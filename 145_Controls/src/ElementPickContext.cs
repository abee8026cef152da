namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Stateless class with only an empty constructor; it implements IElementSwapper.
/// </summary>
internal sealed class ElementPickContext : IElementSwapper
{
    public ElementPickContext()
    {
    }
}
