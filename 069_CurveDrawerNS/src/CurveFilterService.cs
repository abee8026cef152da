/// <summary>
/// Curve tree class whose one field is a geometry index.
/// </summary>
internal sealed class CurveFilterService : CurveTreeBase
{
	private readonly IGeometryIndex geometryIndex;
}
