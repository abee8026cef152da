// Stand-in for the host (Revit API): how a DXF/DWG export writes solids.
namespace Autodesk.Revit.DB
{
    public enum SolidGeometry
    {
        Polymesh,
        ACIS
    }
}
