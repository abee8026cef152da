/// <summary>
/// Curve settings subclass with an empty constructor and no members of its own.
/// </summary>
internal sealed class SplineFilter : CurveSettings2
{
	public SplineFilter()
	{
	}
}
