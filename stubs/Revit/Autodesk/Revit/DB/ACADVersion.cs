// Stand-in for the host (Revit API): the file version a DXF/DWG export writes.
namespace Autodesk.Revit.DB
{
    public enum ACADVersion
    {
        Default,
        R2010,
        R2013,
        R2018
    }
}
