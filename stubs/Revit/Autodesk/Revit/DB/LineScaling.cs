// Stand-in for the host (Revit API): how a DXF/DWG export scales line types.
namespace Autodesk.Revit.DB
{
    public enum LineScaling
    {
        ViewScale,
        ModelSpace,
        PaperSpace
    }
}
