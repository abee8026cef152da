/// <summary>
/// Implements IEnvCurveFactory without state; the constructor does nothing.
/// </summary>
internal sealed class EmptyPreview : IEnvCurveFactory
{
	public EmptyPreview()
	{
	}
}
