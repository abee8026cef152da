/// <summary>
/// An IReferenceResolver that keeps the CurveElementChecker given to its constructor.
/// </summary>
internal sealed class ElementDrawingHost : IReferenceResolver
{
	private readonly CurveElementChecker curveElementChecker;

	public ElementDrawingHost(CurveElementChecker checker)
	{
		curveElementChecker = checker;
	}
}
