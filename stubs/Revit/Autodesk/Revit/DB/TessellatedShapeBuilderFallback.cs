// Stand-in for the host (Revit API): what a shape builder makes when its target fails.
namespace Autodesk.Revit.DB
{
    public enum TessellatedShapeBuilderFallback
    {
        Mesh,
        Abort,
        Salvage
    }
}
