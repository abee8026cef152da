namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Has no state and a parameterless constructor; it exists to satisfy IUIStarter.
/// </summary>
internal sealed class EmptyBehavior : IUIStarter
{
    public EmptyBehavior() : base()
    {
    }
}
