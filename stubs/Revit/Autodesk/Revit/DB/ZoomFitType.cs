// Stand-in for the host (Revit API): how an exported picture is sized.
namespace Autodesk.Revit.DB
{
    public enum ZoomFitType
    {
        FitToPage,
        Zoom
    }
}
