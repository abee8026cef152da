namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Has no members of its own; it only marks the type as IInvalidatable.
/// </summary>
internal sealed class DefaultToolHandler : IInvalidatable
{
}
