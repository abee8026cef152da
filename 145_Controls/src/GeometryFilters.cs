/// <summary>
/// Implements both geometry filtering and element mapping.
/// </summary>
internal sealed class GeometryFilters: IGeometryFilter, IElementMapper
{
}
