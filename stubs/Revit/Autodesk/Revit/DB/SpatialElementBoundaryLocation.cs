// Stand-in for the host (Revit API): which face of the bounding walls a boundary follows.
namespace Autodesk.Revit.DB
{
    public enum SpatialElementBoundaryLocation
    {
        Finish = 0,
        Center = 1,
        CoreBoundary = 2,
        CoreCenter = 3
    }
}
