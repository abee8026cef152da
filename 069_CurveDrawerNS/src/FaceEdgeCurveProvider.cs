/// <summary>
/// Curve chain finder that keeps the reference resolver passed to its constructor.
/// </summary>
internal sealed class FaceEdgeCurveProvider : ICurveChainFinder
{
	private readonly IReferenceResolver referenceResolver;

	public FaceEdgeCurveProvider(IReferenceResolver referenceResolver)
	{
		this.referenceResolver = referenceResolver;
	}
}
