// Stand-in for the host (Revit API): whether a DXF/DWG export writes objects or geometry.
namespace Autodesk.Revit.DB
{
    public enum ACAObjectPreference
    {
        Object,
        Geometry
    }
}
