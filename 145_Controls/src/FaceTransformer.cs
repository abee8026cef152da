using Autodesk.Revit.DB;

internal sealed class FaceTransformer : IFaceExtractor
{
    Document document;

    public FaceTransformer() : base()
    {
    }
}
