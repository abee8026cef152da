namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Exists only to satisfy IValidatable and holds no state.
/// </summary>
internal sealed class PlaceholderProvider : IValidatable
{
}
