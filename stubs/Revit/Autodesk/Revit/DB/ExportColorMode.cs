// Stand-in for the host (Revit API): how a DXF/DWG export colours its entities.
namespace Autodesk.Revit.DB
{
    public enum ExportColorMode
    {
        IndexColors,
        TrueColor,
        TrueColorPerView
    }
}
