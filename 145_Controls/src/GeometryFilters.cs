namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Implements both geometry filtering and element mapping.
/// </summary>
internal sealed class GeometryFilters: IGeometryFilter, IElementMapper
{
}
