// Stand-in for the host (Revit API): the unit a DXF/DWG export writes coordinates in.
namespace Autodesk.Revit.DB
{
    public enum ExportUnit
    {
        Default,
        Inch,
        Foot,
        Millimeter,
        Centimeter,
        Meter
    }
}
