using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class FaceTransformer : IFaceExtractor
{
    Document document;

    public FaceTransformer() : base()
    {
    }
}
