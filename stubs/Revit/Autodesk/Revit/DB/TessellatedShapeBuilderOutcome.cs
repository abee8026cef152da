// Stand-in for the host (Revit API): what a shape builder made.
namespace Autodesk.Revit.DB
{
    public enum TessellatedShapeBuilderOutcome
    {
        Nothing,
        Mesh,
        Sheet,
        Solid
    }
}
