// Stand-in for the host (Revit API): what a shape builder must make.
namespace Autodesk.Revit.DB
{
    public enum TessellatedShapeBuilderTarget
    {
        AnyGeometry,
        Solid,
        Mesh
    }
}
