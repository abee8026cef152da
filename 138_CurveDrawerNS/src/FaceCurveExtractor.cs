/// <summary>
/// Extends FaceCurveExtractorBase and stores the FaceReferenceResolver passed to the constructor in
/// a readonly field.
/// </summary>
internal sealed class FaceCurveExtractor : FaceCurveExtractorBase
{
    private readonly FaceReferenceResolver referenceResolver;

    public FaceCurveExtractor(FaceReferenceResolver referenceResolver)
    {
        this.referenceResolver = referenceResolver;
    }
}
