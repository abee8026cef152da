namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Static converter holder for slab vertex values.
/// </summary>
internal static class SlabVertexConverters
{
}
