namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Has no members.
/// </summary>
internal sealed class ElementLabelSource
{
}
