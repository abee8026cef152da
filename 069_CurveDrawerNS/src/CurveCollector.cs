/// <summary>
/// Point picker that works from a curve provider supplied at construction.
/// </summary>
internal sealed class CurveCollector : IPointPicker
{
	private readonly CurveProvider curveProvider;

	public CurveCollector(CurveProvider curveProvider)
	{
		this.curveProvider = curveProvider;
	}
}
